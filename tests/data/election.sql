-- ElectionsPlayer sample election: the fictional Province of Lakeland (load after db/schema.sql)
INSERT INTO sr_users_hub (ID,hub_name) VALUES
(1,'Regional');
INSERT INTO smc_versions (ID,version) VALUES
(1,'7.4.1');
INSERT INTO smc_preferences (GroupName,KeyName,KeyValue) VALUES
('Flow','Theme','Dark');
INSERT INTO media (ID,media,ext) VALUES
(1,0x89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC0000001C4944415478DA63788D033040A8076B7AE088261272363D68882C0900CDF1844B575071E20000000049454E44AE426082,'png'),
(2,0x89504E470D0A1A0A0000000D49484452000000080000000808020000004B6D29DC000000184944415478DA63B883033040A80A244013890A0C4096040039107D29B024107F0000000049454E44AE426082,'png');
INSERT INTO elc_event (ID,hubID,`date`,name,nameShort,notes,genericHeadshotMediaID) VALUES
(1,NULL,'2026-10-19','Lakeland General Election 2026','GE 2026','Polls close at 8:00 p.m.',2),
(2,NULL,'2022-10-03','Lakeland General Election 2022','GE 2022','Official results',NULL),
(3,1,'2026-10-19','Harbour Region Council Election 2026','Region 2026','Harbour Region municipal vote',NULL);
INSERT INTO elc_office (ID,name,nameShort,notes) VALUES
(1,'Member of the Legislative Assembly','MLA','One seat per riding'),
(2,'Regional Council Chair','Chair',NULL),
(3,'Regional Councillor At-Large','Councillor','Two seats');
INSERT INTO elc_area (ID,name,nameShort,notes) VALUES
(1,'Ashford North','AFN',NULL),(2,'Ashford South','AFS',NULL),(3,'Birch Harbour','BHR',NULL),(4,'Cedar Valley','CDV',NULL),
(5,'Rivière-Blanche','RVB',NULL),(6,'Pine Lake','PNL',NULL),(7,'Lakeland','LKL','Province-wide'),(8,'Harbour Region','HRG',NULL);
INSERT INTO elc_party (ID,nameShort,name,altName,color,main,`order`,notes,datafeedID,datafeedChar) VALUES
(1,'LIB','Lakeland Liberal Party','Liberals','#D71920',1,1,NULL,11,'L'),
(2,'PC','Progressive Conservative Party of Lakeland','PCs','#1E90FF',1,2,NULL,12,'P'),
(3,'NDP','New Democratic Party of Lakeland','New Democrats','#F58220',1,3,NULL,13,'N'),
(4,'GRN','Green Party of Lakeland','Greens','#3D9B35',0,4,NULL,14,'G'),
(5,'IND','Independent','Ind.','#808080',0,9,NULL,15,'I');
INSERT INTO elc_candidate (ID,lastName,firstName,notes,partyID,headshotMediaID) VALUES
(1,'Okafor','Margaret','Leader of the Lakeland Liberal Party',1,1),(2,'Whitcombe','Daniel',NULL,2,NULL),
(3,'Raman','Priya',NULL,3,NULL),(4,'Lindqvist','Tomas',NULL,4,NULL),
(5,'Chen','Robert','Leader of the Progressive Conservative Party',2,NULL),(6,'Mbeki','Aisha',NULL,1,NULL),
(7,'Gagnon','Louis',NULL,3,NULL),(8,'Marsh','Fiona',NULL,4,NULL),
(9,'MacLeod','Heather','Leader of the New Democratic Party',3,NULL),(10,'Fraser','Colin',NULL,2,NULL),
(11,'Haddad','Samir',NULL,1,NULL),(12,'Solberg','Ingrid','Leader of the Green Party',4,NULL),
(13,'Pike','Walter',NULL,5,NULL),(14,'Kowalski','Janet',NULL,1,NULL),
(15,'Thorne','Greg',NULL,2,NULL),(16,'Osei','Nadia',NULL,3,NULL),
(17,'Tremblay','Émilie',NULL,1,NULL),(18,'Bouchard','Marc-André',NULL,2,NULL),
(19,'Lavoie','Sophie',NULL,3,NULL),(20,'Roy','Julien',NULL,4,NULL),
(21,'Young','Arthur',NULL,2,NULL),(22,'Whitford','Leah',NULL,1,NULL),
(23,'Doyle','Connor',NULL,3,NULL),(24,'Finch','Harold',NULL,2,NULL),
(25,'Kerr','Dana',NULL,4,NULL),(26,'Walsh','Peter',NULL,1,NULL),
(27,'Bergeron','Luc',NULL,2,NULL),(28,'Nolan','Beatrice',NULL,5,NULL),
(29,'Grant','Oliver',NULL,5,NULL),(30,'Singh','Maya',NULL,5,NULL),
(31,'O''Brien','Kevin',NULL,5,NULL),(32,'Delgado','Rosa',NULL,5,NULL),
(33,'Park','Stephen',NULL,5,NULL),(34,'Ward','Helen',NULL,5,NULL);
INSERT INTO elc_contest (ID,eventID,officeID,areaID,datafeedID,datafeedChar,pollsTotal,pollsReported,positions,votes,votesPrevious,votesPercent,votesPercentPrevious,eligibleVotes,isSummary) VALUES
(1,1,1,1,101,'AFN',52,48,1,28922,27112,0,0,61200,0),(2,1,1,2,102,'AFS',52,52,1,29032,27993,0,0,58900,0),
(3,1,1,3,103,'BHR',61,30,1,18837,26035,0,0,70400,0),(4,1,1,4,104,'CDV',44,44,1,28320,26355,0,0,49800,0),
(5,1,1,5,105,'RVB',39,12,1,6765,21100,0,0,45300,0),(6,1,1,6,106,'PNL',40,0,1,0,20865,0,0,44100,0),
(7,1,1,7,100,'LKL',288,186,1,111876,149460,0,0,329700,1),(11,2,1,1,101,'AFN',51,51,1,27112,0,0,0,60300,0),
(12,2,1,2,102,'AFS',51,51,1,27993,0,0,0,58000,0),(13,2,1,3,103,'BHR',60,60,1,26035,0,0,0,69500,0),
(14,2,1,4,104,'CDV',43,43,1,26355,0,0,0,48900,0),(15,2,1,5,105,'RVB',38,38,1,21100,0,0,0,44400,0),
(16,2,1,6,106,'PNL',39,39,1,20865,0,0,0,43200,0),(21,3,2,8,202,'HRG',85,20,1,9375,0,0,0,96500,0),
(22,3,3,8,203,'HRG',85,20,2,12145,0,0,0,96500,0);
INSERT INTO elc_choice (ID,contestID,candidateID,incumbent,acclaimed,elected,votes,votesPrevious,votes2,votes2Previous,votesPercent,votesPercentPrevious,`ignore`) VALUES
(1,1,1,1,0,0,11842,12010,NULL,NULL,0,0,0),(2,1,2,0,0,0,10377,9880,NULL,NULL,0,0,0),(3,1,3,0,0,0,5215,4320,NULL,NULL,0,0,0),
(4,1,4,0,0,0,1488,902,NULL,NULL,0,0,0),(5,2,5,1,0,1,13904,12700,NULL,NULL,0,0,0),(6,2,6,0,0,0,9876,10433,NULL,NULL,0,0,0),
(7,2,7,0,0,0,4102,3850,NULL,NULL,0,0,0),(8,2,8,0,0,0,1150,1010,NULL,NULL,0,0,0),(9,3,9,1,0,0,6120,9870,NULL,NULL,0,0,0),
(10,3,10,0,0,0,6035,8420,NULL,NULL,0,0,0),(11,3,11,0,0,0,5480,7105,NULL,NULL,0,0,0),(12,3,12,0,0,0,812,640,NULL,NULL,0,0,0),
(13,3,13,0,0,0,390,0,NULL,NULL,0,0,0),(14,4,14,0,0,1,12450,11020,NULL,NULL,0,0,0),(15,4,15,1,0,0,11980,12330,NULL,NULL,0,0,0),
(16,4,16,0,0,0,3890,3005,NULL,NULL,0,0,0),(17,5,17,1,0,0,2210,8990,NULL,NULL,0,0,0),(18,5,18,0,0,0,1985,6540,NULL,NULL,0,0,0),
(19,5,19,0,0,0,2330,5120,NULL,NULL,0,0,0),(20,5,20,0,0,0,240,450,NULL,NULL,0,0,0),(21,6,21,1,0,0,0,10215,NULL,NULL,0,0,0),
(22,6,22,0,0,0,0,7760,NULL,NULL,0,0,0),(23,6,23,0,0,0,0,2890,NULL,NULL,0,0,0),(24,7,1,0,0,0,41858,57318,NULL,NULL,0,0,0),
(25,7,5,0,0,0,44281,60085,NULL,NULL,0,0,0),(26,7,9,0,0,0,21657,29055,NULL,NULL,0,0,0),(27,7,12,0,0,0,3690,3002,NULL,NULL,0,0,0),
(28,11,1,1,0,1,12010,NULL,NULL,NULL,0,0,0),(29,11,24,0,0,0,9880,NULL,NULL,NULL,0,0,0),(30,11,3,0,0,0,4320,NULL,NULL,NULL,0,0,0),
(31,11,25,0,0,0,902,NULL,NULL,NULL,0,0,0),(32,12,5,0,0,1,12700,NULL,NULL,NULL,0,0,0),(33,12,6,1,0,0,10433,NULL,NULL,NULL,0,0,0),
(34,12,7,0,0,0,3850,NULL,NULL,NULL,0,0,0),(35,12,8,0,0,0,1010,NULL,NULL,NULL,0,0,0),(36,13,9,0,0,1,9870,NULL,NULL,NULL,0,0,0),
(37,13,10,1,0,0,8420,NULL,NULL,NULL,0,0,0),(38,13,26,0,0,0,7105,NULL,NULL,NULL,0,0,0),(39,13,12,0,0,0,640,NULL,NULL,NULL,0,0,0),
(40,14,15,1,0,1,12330,NULL,NULL,NULL,0,0,0),(41,14,14,0,0,0,11020,NULL,NULL,NULL,0,0,0),(42,14,16,0,0,0,3005,NULL,NULL,NULL,0,0,0),
(43,15,17,0,0,1,8990,NULL,NULL,NULL,0,0,0),(44,15,27,0,0,0,6540,NULL,NULL,NULL,0,0,0),(45,15,19,0,0,0,5120,NULL,NULL,NULL,0,0,0),
(46,15,20,0,0,0,450,NULL,NULL,NULL,0,0,0),(47,16,21,0,0,1,10215,NULL,NULL,NULL,0,0,0),(48,16,22,0,0,0,7760,NULL,NULL,NULL,0,0,0),
(49,16,23,0,0,0,2890,NULL,NULL,NULL,0,0,0),(50,21,28,1,0,0,4210,0,NULL,NULL,0,0,0),(51,21,29,0,0,0,3875,0,NULL,NULL,0,0,0),
(52,21,30,0,0,0,1290,0,NULL,NULL,0,0,0),(53,22,31,1,0,0,3980,0,NULL,NULL,0,0,0),(54,22,32,0,0,0,3720,0,NULL,NULL,0,0,0),
(55,22,33,0,0,0,2900,0,NULL,NULL,0,0,0),(56,22,34,1,0,0,1545,0,NULL,NULL,0,0,0);
INSERT INTO elc_elector_playlistitem_sort_type (ID,name,displayName,forContest,forParty) VALUES
(1,'ResultsDesc','Results (highest first)',1,1),(2,'NameAsc','First name (A-Z)',1,0),
(3,'LastnameAsc','Last name (A-Z)',1,0),(4,'PartyOrderAsc','Party order',1,1),
(5,'PartyShortAsc','Party code (A-Z)',1,1),(6,'PartyNameAsc','Party name (A-Z)',1,1);
INSERT INTO elc_scenetype (id,sceneType) VALUES
(1,'Choice'),(2,'Area'),(3,'Party'),(4,'Crawl'),(5,'Background'),(6,'Other');
INSERT INTO elc_scene (ID,hubID,name,captions,available,thumbnail,sceneTypeId,choices,defaultFb,defaultLayer,format) VALUES
(1,NULL,'Elections/Results4Cand',3,1,0x89504E470D0A1A0A0000000D4948445200000010000000090802000000B4483B65000000274944415478DA63909BF09F24C400A13E80C17549850F3080C91EEC1A48F0B488461E4988F61A006FC5E251692A913D0000000049454E44AE426082,1,4,NULL,2,'Chameleon'),
(2,NULL,'Elections/Results2Cand',1,1,NULL,1,2,NULL,2,'Chameleon'),
(3,NULL,'Elections/RidingResults',2,1,NULL,2,4,NULL,2,'Chameleon'),
(4,NULL,'Elections/PartyStandings',2,1,NULL,3,5,NULL,2,'Chameleon'),
(5,NULL,'Elections/SeatCount',1,1,NULL,3,3,NULL,2,'Chameleon'),
(6,NULL,'Elections/BackgroundMain',0,1,NULL,5,0,NULL,1,'Chameleon'),
(7,NULL,'Elections/BackgroundBlue',0,1,NULL,5,0,NULL,1,'Chameleon'),
(8,NULL,'Elections/FullScreenTitle',2,1,NULL,6,0,NULL,2,'Chameleon'),
(9,NULL,'Tickers/NewsCrawl',1,1,NULL,4,0,NULL,5,'Chameleon'),
(10,NULL,'Tickers/BreakingNews',1,1,NULL,4,0,NULL,5,'Chameleon'),
(11,NULL,'Tickers/ResultsCrawl',1,1,NULL,4,0,NULL,5,'Chameleon'),
(12,NULL,'Tickers/RidingResults',1,1,NULL,2,3,NULL,4,'Chameleon'),
(13,NULL,'Tickers/PartyTotals',1,1,NULL,3,4,NULL,4,'Chameleon'),
(14,NULL,'Tickers/BugLive',1,1,NULL,6,0,NULL,8,'Chameleon'),
(15,NULL,'Tickers/SponsorBank',1,1,NULL,6,0,NULL,7,'Chameleon'),
(16,NULL,'Tickers/TimerClock',1,1,NULL,6,0,NULL,6,'Chameleon'),
(17,NULL,'Elections/ResultsArchive',0,0,NULL,1,6,NULL,2,'Chameleon'),
(18,1,'Elections/CouncilResults3Cand',1,1,NULL,1,3,NULL,2,'Chameleon'),
(19,1,'Elections/BackgroundRegional',0,1,NULL,5,0,NULL,1,'Chameleon');
INSERT INTO elc_scene_caption (ID,sceneID,Number,Label) VALUES
(1,1,1,'Title'),(2,1,2,'Subtitle'),(3,1,3,'Footer'),(4,2,1,'Title'),
(5,3,1,'Title'),(6,3,2,'Subtitle'),(7,4,1,'Title'),(8,4,2,'Subtitle'),
(9,5,1,'Title'),(10,8,1,'Headline'),(11,8,2,'Subheadline'),(12,9,1,'Header'),
(13,10,1,'Header'),(14,11,1,'Header'),(15,12,1,'Header'),(16,13,1,'Header'),
(17,14,1,'Bug Text'),(18,15,1,'Sponsor Line'),(19,16,1,'Label'),(20,18,1,'Title');
INSERT INTO elc_scene_tag (sceneID,`key`,`type`,`value`) VALUES
(1,'^caption.Title','Text','Title'),(1,'^caption.Subtitle','Text','Subtitle'),(1,'^caption.Footer','Text','Footer'),(1,'^choice.event.name','Text','Election'),
(1,'^choice.office.name','Text','Office'),(1,'^choice.area.name','Text','Riding'),(1,'^choice1.name','Text','Candidate 1'),(1,'^choice1.party.code','Text','PTY'),
(1,'^choice1.votes','Text','0'),(1,'^choice1.votes%','Text','0.0%'),(1,'^choice1.firstname','Text','First'),(1,'^choice1.lastname','Text','Last'),
(1,'^choice1.party.colorvalue','Text','#808080'),(1,'^choice1.votesPrevious','Text','0'),(1,'^choice1.media','Quad','images/headshot_blank.png'),(1,'^choice1.winner','Quad','images/check.png'),
(1,'^choice1.incumbent','Quad','images/incumbent.png'),(1,'^choice2.name','Text','Candidate 2'),(1,'^choice2.party.code','Text','PTY'),(1,'^choice2.votes','Text','0'),
(1,'^choice2.votes%','Text','0.0%'),(1,'^choice2.media','Quad','images/headshot_blank.png'),(1,'^choice3.name','Text','Candidate 3'),(1,'^choice3.party.code','Text','PTY'),
(1,'^choice3.votes','Text','0'),(1,'^choice3.votes%','Text','0.0%'),(1,'^choice3.media','Quad','images/headshot_blank.png'),(1,'^choice4.name','Text','Candidate 4'),
(1,'^choice4.party.code','Text','PTY'),(1,'^choice4.votes','Text','0'),(1,'^choice4.votes%','Text','0.0%'),(1,'^choice4.media','Quad','images/headshot_blank.png'),
(2,'^caption.Title','Text','Title'),(2,'^choice.event.name','Text','Election'),(2,'^choice.office.name','Text','Office'),(2,'^choice.area.name','Text','Riding'),
(2,'^choice1.name','Text','Candidate 1'),(2,'^choice1.party.code','Text','PTY'),(2,'^choice1.votes','Text','0'),(2,'^choice1.votes%','Text','0.0%'),
(2,'^choice1.firstname','Text','First'),(2,'^choice1.lastname','Text','Last'),(2,'^choice1.party.colorvalue','Text','#808080'),(2,'^choice1.votesPrevious','Text','0'),
(2,'^choice1.media','Quad','images/headshot_blank.png'),(2,'^choice1.winner','Quad','images/check.png'),(2,'^choice1.incumbent','Quad','images/incumbent.png'),(2,'^choice2.name','Text','Candidate 2'),
(2,'^choice2.party.code','Text','PTY'),(2,'^choice2.votes','Text','0'),(2,'^choice2.votes%','Text','0.0%'),(2,'^choice2.media','Quad','images/headshot_blank.png'),
(18,'^caption.Title','Text','Title'),(18,'^choice.event.name','Text','Election'),(18,'^choice.office.name','Text','Office'),(18,'^choice.area.name','Text','Riding'),
(18,'^choice1.name','Text','Candidate 1'),(18,'^choice1.party.code','Text','PTY'),(18,'^choice1.votes','Text','0'),(18,'^choice1.votes%','Text','0.0%'),
(18,'^choice1.firstname','Text','First'),(18,'^choice1.lastname','Text','Last'),(18,'^choice1.party.colorvalue','Text','#808080'),(18,'^choice1.votesPrevious','Text','0'),
(18,'^choice1.media','Quad','images/headshot_blank.png'),(18,'^choice1.winner','Quad','images/check.png'),(18,'^choice1.incumbent','Quad','images/incumbent.png'),(18,'^choice2.name','Text','Candidate 2'),
(18,'^choice2.party.code','Text','PTY'),(18,'^choice2.votes','Text','0'),(18,'^choice2.votes%','Text','0.0%'),(18,'^choice2.media','Quad','images/headshot_blank.png'),
(18,'^choice3.name','Text','Candidate 3'),(18,'^choice3.party.code','Text','PTY'),(18,'^choice3.votes','Text','0'),(18,'^choice3.votes%','Text','0.0%'),
(18,'^choice3.media','Quad','images/headshot_blank.png'),(3,'^caption.Title','Text','Title'),(3,'^caption.Subtitle','Text','Subtitle'),(3,'^choice.area.name','Text','Riding'),
(3,'^choice.area.code','Text','RID'),(3,'^choice.polls.reported','Text','0'),(3,'^choice.polls.total','Text','0'),(3,'^choice.polls.%','Text','0%'),
(3,'^choice.event.name','Text','Election'),(3,'^choice.office.name','Text','Office'),(3,'^choice.popvotes%','Text','0.0%'),(3,'^choice1.name','Text','Candidate 1'),
(3,'^choice1.party.code','Text','PTY'),(3,'^choice1.votes','Text','0'),(3,'^choice1.votes%','Text','0.0%'),(3,'^choice1.firstname','Text','First'),
(3,'^choice1.lastname','Text','Last'),(3,'^choice1.party.colorvalue','Text','#808080'),(3,'^choice1.votesPrevious','Text','0'),(3,'^choice1.voteslead','Text','0'),
(3,'^choice1.media','Quad','images/headshot_blank.png'),(3,'^choice1.winner','Quad','images/check.png'),(3,'^choice2.name','Text','Candidate 2'),(3,'^choice2.party.code','Text','PTY'),
(3,'^choice2.votes','Text','0'),(3,'^choice2.votes%','Text','0.0%'),(3,'^choice2.media','Quad','images/headshot_blank.png'),(3,'^choice3.name','Text','Candidate 3'),
(3,'^choice3.party.code','Text','PTY'),(3,'^choice3.votes','Text','0'),(3,'^choice3.votes%','Text','0.0%'),(3,'^choice3.media','Quad','images/headshot_blank.png'),
(3,'^choice4.name','Text','Candidate 4'),(3,'^choice4.party.code','Text','PTY'),(3,'^choice4.votes','Text','0'),(3,'^choice4.votes%','Text','0.0%'),
(3,'^choice4.media','Quad','images/headshot_blank.png'),(12,'^caption.Header','Text','Header'),(12,'^choice.area.name','Text','Riding'),(12,'^choice.area.code','Text','RID'),
(12,'^choice.polls.reported','Text','0'),(12,'^choice.polls.total','Text','0'),(12,'^choice.polls.%','Text','0%'),(12,'^choice1.name','Text','Candidate 1'),
(12,'^choice1.party.code','Text','PTY'),(12,'^choice1.votes','Text','0'),(12,'^choice1.votes%','Text','0.0%'),(12,'^choice1.firstname','Text','First'),
(12,'^choice1.lastname','Text','Last'),(12,'^choice1.party.colorvalue','Text','#808080'),(12,'^choice1.votesPrevious','Text','0'),(12,'^choice1.voteslead','Text','0'),
(12,'^choice1.media','Quad','images/headshot_blank.png'),(12,'^choice1.winner','Quad','images/check.png'),(12,'^choice2.name','Text','Candidate 2'),(12,'^choice2.party.code','Text','PTY'),
(12,'^choice2.votes','Text','0'),(12,'^choice2.votes%','Text','0.0%'),(12,'^choice2.media','Quad','images/headshot_blank.png'),(12,'^choice3.name','Text','Candidate 3'),
(12,'^choice3.party.code','Text','PTY'),(12,'^choice3.votes','Text','0'),(12,'^choice3.votes%','Text','0.0%'),(12,'^choice3.media','Quad','images/headshot_blank.png'),
(4,'^caption.Title','Text','Title'),(4,'^caption.Subtitle','Text','Subtitle'),(4,'^choice.event.name','Text','Election'),(4,'^choice.polls.reported','Text','0'),
(4,'^choice.polls.total','Text','0'),(4,'^choice1.party.code','Text','PTY'),(4,'^choice1.party.name','Text','Party 1'),(4,'^choice1.party.elected','Text','0'),
(4,'^choice1.party.leading','Text','0'),(4,'^choice1.party.total','Text','0'),(4,'^choice1.party.votes','Text','0'),(4,'^choice1.party.votes%','Text','0.0%'),
(4,'^choice1.party.colorvalue','Text','#808080'),(4,'^choice1.party.media','Quad','images/party_blank.png'),(4,'^choice2.party.code','Text','PTY'),(4,'^choice2.party.name','Text','Party 2'),
(4,'^choice2.party.elected','Text','0'),(4,'^choice2.party.leading','Text','0'),(4,'^choice2.party.total','Text','0'),(4,'^choice2.party.votes','Text','0'),
(4,'^choice2.party.votes%','Text','0.0%'),(4,'^choice3.party.code','Text','PTY'),(4,'^choice3.party.name','Text','Party 3'),(4,'^choice3.party.elected','Text','0'),
(4,'^choice3.party.leading','Text','0'),(4,'^choice3.party.total','Text','0'),(4,'^choice3.party.votes','Text','0'),(4,'^choice3.party.votes%','Text','0.0%'),
(4,'^choice4.party.code','Text','PTY'),(4,'^choice4.party.name','Text','Party 4'),(4,'^choice4.party.elected','Text','0'),(4,'^choice4.party.leading','Text','0'),
(4,'^choice4.party.total','Text','0'),(4,'^choice4.party.votes','Text','0'),(4,'^choice4.party.votes%','Text','0.0%'),(4,'^choice5.party.code','Text','PTY'),
(4,'^choice5.party.name','Text','Party 5'),(4,'^choice5.party.elected','Text','0'),(4,'^choice5.party.leading','Text','0'),(4,'^choice5.party.total','Text','0'),
(4,'^choice5.party.votes','Text','0'),(4,'^choice5.party.votes%','Text','0.0%'),(5,'^caption.Title','Text','Title'),(5,'^choice.event.name','Text','Election'),
(5,'^choice.polls.reported','Text','0'),(5,'^choice.polls.total','Text','0'),(5,'^choice1.party.code','Text','PTY'),(5,'^choice1.party.name','Text','Party 1'),
(5,'^choice1.party.elected','Text','0'),(5,'^choice1.party.leading','Text','0'),(5,'^choice1.party.total','Text','0'),(5,'^choice1.party.colorvalue','Text','#808080'),
(5,'^choice2.party.code','Text','PTY'),(5,'^choice2.party.name','Text','Party 2'),(5,'^choice2.party.elected','Text','0'),(5,'^choice2.party.leading','Text','0'),
(5,'^choice2.party.total','Text','0'),(5,'^choice3.party.code','Text','PTY'),(5,'^choice3.party.name','Text','Party 3'),(5,'^choice3.party.elected','Text','0'),
(5,'^choice3.party.leading','Text','0'),(5,'^choice3.party.total','Text','0'),(13,'^caption.Header','Text','Header'),(13,'^choice.event.name','Text','Election'),
(13,'^choice.polls.reported','Text','0'),(13,'^choice.polls.total','Text','0'),(13,'^choice1.party.code','Text','PTY'),(13,'^choice1.party.name','Text','Party 1'),
(13,'^choice1.party.elected','Text','0'),(13,'^choice1.party.leading','Text','0'),(13,'^choice1.party.total','Text','0'),(13,'^choice1.party.colorvalue','Text','#808080'),
(13,'^choice2.party.code','Text','PTY'),(13,'^choice2.party.name','Text','Party 2'),(13,'^choice2.party.elected','Text','0'),(13,'^choice2.party.leading','Text','0'),
(13,'^choice2.party.total','Text','0'),(13,'^choice3.party.code','Text','PTY'),(13,'^choice3.party.name','Text','Party 3'),(13,'^choice3.party.elected','Text','0'),
(13,'^choice3.party.leading','Text','0'),(13,'^choice3.party.total','Text','0'),(13,'^choice4.party.code','Text','PTY'),(13,'^choice4.party.name','Text','Party 4'),
(13,'^choice4.party.elected','Text','0'),(13,'^choice4.party.leading','Text','0'),(13,'^choice4.party.total','Text','0'),(6,'BackgroundImage','Quad','images/bg_main.png'),
(7,'BackgroundImage','Quad','images/bg_blue.png'),(19,'BackgroundImage','Quad','images/bg_regional.png'),(8,'^caption.Headline','Text','Headline'),(8,'^caption.Subheadline','Text','Subheadline'),
(8,'Logo','Quad','images/lakeland_votes.png'),(9,'^caption.Header','Text','NEWS'),(9,'^news.title','Text',''),(9,'^news.text','Text',''),
(10,'^caption.Header','Text','BREAKING NEWS'),(10,'^news.title','Text',''),(10,'^news.text','Text',''),(11,'^caption.Header','Text','RESULTS'),
(11,'^news.title','Text',''),(11,'^news.text','Text',''),(14,'^caption.Bug Text','Text','LIVE'),(15,'^caption.Sponsor Line','Text','Brought to you by Lakeland Savings Bank'),
(15,'SponsorLogo','Quad','images/sponsor_bank.png'),(16,'^caption.Label','Text','Polls close in'),(16,'^timer.time','Text','00:00:00'),
(1,'^choice1.party.name','Text','Party 1'),(1,'^choice2.party.name','Text','Party 2'),(1,'^choice3.party.name','Text','Party 3'),(1,'^choice4.party.name','Text','Party 4'),
(1,'^choice1.party.colour','Material','#808080'),(1,'^choice2.party.colour','Material','#808080'),(1,'^choice3.party.colour','Material','#808080'),(1,'^choice4.party.colour','Material','#808080'),
(1,'^choice1.custom{lastname} ({partycode})','Text','Last (PTY)'),(3,'^choice1.party.name','Text','Party 1'),(3,'^choice2.party.name','Text','Party 2'),(3,'^choice3.party.name','Text','Party 3'),
(3,'^choice4.party.name','Text','Party 4'),(3,'^choice1.party.colour','Material','#808080'),(3,'^choice2.party.colour','Material','#808080'),(3,'^choice3.party.colour','Material','#808080'),
(3,'^choice4.party.colour','Material','#808080'),(3,'^choice.polls.custom{polls} of {totalpolls} polls','Text','0 of 0 polls'),(4,'^choice1.party.colour','Material','#808080'),(4,'^choice2.party.colour','Material','#808080'),
(4,'^choice3.party.colour','Material','#808080'),(4,'^choice4.party.colour','Material','#808080'),(4,'^choice5.party.colour','Material','#808080'),(4,'^choice.area.name','Text','Region'),
(4,'^choice.polls.%','Text','0%');
INSERT INTO elc_elector_playlist_bin (ID,binName,hubID,format) VALUES
(1,'Election Night',NULL,'Chameleon'),
(2,'Pre-Show and Specials',NULL,'Chameleon'),
(3,'Regional Desk',1,'Chameleon');
INSERT INTO elc_elector_playlist (ID,name,binID,notes,dynPlaylistId) VALUES
(1,'Main Results',1,'Top-of-hour results package.\nParty standings after the ridings.',NULL),
(2,'Riding Updates',1,'Close races first<br>Pine Lake has not reported yet',NULL),
(3,'Opening Segment',2,'Show open before polls close.',NULL),
(4,'Regional Council',3,'Harbour Region council races.',NULL),
(1001,'Flow Live Rundown',2,'Built by the producer in Flow.',1001);
INSERT INTO elc_elector_playlistitem (ID,playlistID,`order`,sceneID,bgSceneID,eventID,contestID,contestListID,output,captionCount,choiceCount,maxChoiceCount,sortTypeID) VALUES
(1,1,1,1,6,1,1,NULL,1,3,2,4,1),(2,1,2,1,6,1,3,NULL,1,1,0,8,NULL),
(3,1,3,3,7,1,2,NULL,1,2,0,4,4),(4,1,4,4,7,1,NULL,1,1,2,0,5,1),
(5,1,5,2,6,1,4,NULL,1,1,2,2,NULL),(6,1,6,8,NULL,NULL,NULL,NULL,0,2,0,0,NULL),
(7,2,1,3,6,1,5,NULL,1,2,0,4,1),(8,2,2,3,6,1,6,NULL,1,2,0,3,3),
(9,2,3,1,NULL,1,3,NULL,1,0,0,5,6),(10,3,1,7,NULL,NULL,NULL,NULL,1,0,0,0,NULL),
(11,3,2,8,7,NULL,NULL,NULL,1,2,0,0,NULL),(12,3,3,5,7,1,NULL,1,1,1,0,3,4),
(13,4,1,18,19,3,21,NULL,1,1,0,3,1),(14,4,2,18,19,3,22,NULL,1,1,2,4,NULL),
(15,1001,1,1,6,1,1,NULL,1,3,1,4,1),(16,1001,2,3,7,1,3,NULL,1,2,0,4,NULL),
(17,3,4,4,7,1,NULL,2001,1,1,0,5,1);
INSERT INTO elc_elector_playlistitem_caption (playlistItemID,Number,Caption) VALUES
(1,1,'Ashford North'),(1,2,'Too close to call'),(1,3,'48 of 52 polls'),
(2,1,'Birch Harbour'),(3,1,'Ashford South'),(3,2,'PC hold'),
(4,1,'Lakeland Decides'),(4,2,'Seats elected and leading'),(5,1,'Cedar Valley'),
(6,1,'Stay with us'),(6,2,'More results after the break'),(7,1,'Rivière-Blanche'),
(7,2,'Three-way race'),(8,1,'Pine Lake'),(8,2,'No polls reported'),
(11,1,'Lakeland Votes 2026'),(11,2,'Live from the Legislature'),(12,1,'Seat Count'),
(13,1,'Council Chair'),(14,1,'Councillor At-Large'),(15,1,'Ashford North'),
(15,2,'Live from Flow'),(15,3,''),(16,1,'Birch Harbour'),
(16,2,'Flow update'),(17,1,'Battlegrounds');
INSERT INTO elc_elector_playlistitem_choice (playlistItemID,Number,choiceID) VALUES
(1,1,1),(1,2,2),(5,1,14),(5,2,15),
(14,1,53),(14,2,54),(15,1,1);
INSERT INTO elc_playlist (ID,hubID,name,dynPlaylistId) VALUES
(1,NULL,'All Ridings 2026',NULL),
(2,1,'Harbour Region Ridings',NULL),
(2001,NULL,'Flow Battlegrounds',2001);
INSERT INTO elc_playlist_item (ID,playlistID,contestID,priority) VALUES
(1,1,1,1),(2,1,2,2),(3,1,3,3),(4,1,4,4),
(5,1,5,5),(6,1,6,6),(7,2,3,1),(8,2,6,2),
(9,2001,3,1),(10,2001,5,2),(11,2001,1,3);
