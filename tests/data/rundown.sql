-- Rundown tests' own data (load after election.sql): a five-caption scene and the playlist 'Close Races'
INSERT INTO elc_scene (ID,hubID,name,captions,available,thumbnail,sceneTypeId,choices,defaultFb,defaultLayer,format) VALUES
(20,NULL,'Elections/Headlines5',5,1,NULL,6,0,NULL,2,'Chameleon');
INSERT INTO elc_scene_caption (ID,sceneID,Number,Label) VALUES
(21,20,1,'Line 1'),(22,20,2,'Line 2'),(23,20,3,'Line 3'),(24,20,4,'Line 4'),(25,20,5,'Line 5');
INSERT INTO elc_scene_tag (sceneID,`key`,`type`,`value`) VALUES
(20,'^caption.Line 1','Text',''),(20,'^caption.Line 2','Text',''),(20,'^caption.Line 3','Text',''),
(20,'^caption.Line 4','Text',''),(20,'^caption.Line 5','Text','');
INSERT INTO elc_elector_playlist (ID,name,binID,notes,dynPlaylistId) VALUES
(6,'Close Races',1,'Birch Harbour needs two pages.',NULL);
INSERT INTO elc_elector_playlistitem (ID,playlistID,`order`,sceneID,bgSceneID,eventID,contestID,contestListID,output,captionCount,choiceCount,maxChoiceCount,sortTypeID) VALUES
(21,6,1,3,7,1,3,NULL,1,1,0,8,1),(22,6,2,8,NULL,NULL,NULL,NULL,0,2,0,0,NULL),(23,6,3,20,NULL,NULL,NULL,NULL,1,5,0,0,NULL);
INSERT INTO elc_elector_playlistitem_caption (playlistItemID,Number,Caption) VALUES
(21,1,'Birch Harbour'),(22,1,'Back soon'),(22,2,'Stay tuned'),
(23,1,'One'),(23,2,'Two'),(23,3,'Three'),(23,4,'Four'),(23,5,'Five');
