-- Replacement for Active Social's tables that the module's procedures read.
CREATE OR REPLACE TABLE activesocial_Groups (GroupId INT PRIMARY KEY, PortalId INT, GroupName VARCHAR(100), GroupDescription TEXT, AccessType INT, GroupOwnerId INT, City VARCHAR(50), Country VARCHAR(50), Region VARCHAR(50), Street VARCHAR(100), WebSiteURL VARCHAR(255), GroupIcon VARCHAR(255));
-- MemberStatus 1: active
CREATE OR REPLACE TABLE activesocial_GroupMembers (GroupId INT, UserId INT, MemberStatus INT, PRIMARY KEY (GroupId, UserId));
CREATE OR REPLACE TABLE activesocial_Journal (JournalId INT PRIMARY KEY, PortalId INT, UserId INT, ProfileUserId INT, GroupId INT, JournalType VARCHAR(50), AccessKey VARCHAR(50), Subject VARCHAR(255), Summary TEXT, DateCreated DATETIME);
CREATE OR REPLACE TABLE activesocial_JournalItems (ItemId INT AUTO_INCREMENT PRIMARY KEY, JournalId INT, Title VARCHAR(255), Url VARCHAR(255), Summary TEXT, Body TEXT, ImgUrl VARCHAR(255));
CREATE OR REPLACE TABLE activesocial_JournalComments (CommentId INT AUTO_INCREMENT PRIMARY KEY, JournalId INT, UserId INT, Comment TEXT, DateCreated DATETIME);
CREATE OR REPLACE TABLE activesocial_Friends (UserId INT, FriendId INT, PRIMARY KEY (UserId, FriendId));
