-- The sample help database. Make help.db from it with: sqlite3 help.db < help.sql
CREATE TABLE HelpFile(id INTEGER PRIMARY KEY, ParentId INTEGER NOT NULL, FileName TEXT NOT NULL, FilePath TEXT, Title TEXT, Position TEXT, Content TEXT);
INSERT INTO HelpFile VALUES(1, 0, 'Home', 'home.htm', 'Welcome', NULL,
'<html><body><h1>Welcome</h1><p>Open a topic in the contents, the index or the search results. Start with <a href="line.htm">the LINE command</a>.</p></body></html>');
INSERT INTO HelpFile VALUES(2, 0, 'Commands', NULL, NULL, 'Commands', NULL);
INSERT INTO HelpFile VALUES(3, 2, 'LINE', 'commands\line.htm', 'LINE command', NULL,
'<html><body><h1>LINE command</h1><p>Draws a straight segment from a start point to an endpoint. See also <a href="circle.htm">CIRCLE</a>.</p></body></html>');
INSERT INTO HelpFile VALUES(4, 2, 'CIRCLE', 'commands\circle.htm', 'CIRCLE command', NULL,
'<html><body><h1>CIRCLE command</h1><p>Draws a circle from a center and a radius. To draw the segments first, follow <a href="../tutorial/line.htm#steps">the steps</a>.</p></body></html>');
INSERT INTO HelpFile VALUES(5, 0, 'Tutorial', NULL, NULL, 'Tutorial', NULL);
INSERT INTO HelpFile VALUES(6, 5, 'LINE', 'tutorial\line.htm', 'Drawing lines', NULL,
'<html><body><h1>Drawing lines</h1><p><a href="#steps">Go to the steps</a></p><p>A segment runs between two points.</p><p style="margin-top:600px"><a name="steps"></a>Steps: pick the start point, then the endpoint.</p></body></html>');
