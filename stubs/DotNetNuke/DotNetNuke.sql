-- Stand-in for the host's (DNN's) tables and the procedures its stand-in calls: only the columns something writes or reads.
DELIMITER //
CREATE OR REPLACE TABLE Users (UserID INT PRIMARY KEY, PortalID INT, DisplayName VARCHAR(100), Photo VARCHAR(50))//
CREATE OR REPLACE TABLE Roles (RoleID INT AUTO_INCREMENT PRIMARY KEY, PortalID INT, RoleName VARCHAR(100), Description TEXT, RoleGroupID INT, SecurityMode INT, Status INT, IsPublic BOOL, IconFile VARCHAR(100))//
CREATE OR REPLACE TABLE RoleSettings (RoleID INT, SettingName VARCHAR(50), SettingValue TEXT, PRIMARY KEY (RoleID, SettingName))//
CREATE OR REPLACE TABLE UserRoles (UserID INT, RoleID INT, Status INT, IsOwner BOOL, PRIMARY KEY (UserID, RoleID))//
CREATE OR REPLACE TABLE Files (FileID INT AUTO_INCREMENT PRIMARY KEY, PortalID INT, FolderPath VARCHAR(255), FileName VARCHAR(255), UNIQUE (PortalID, FolderPath, FileName))//
CREATE OR REPLACE TABLE JournalTypes (JournalTypeID INT AUTO_INCREMENT PRIMARY KEY, JournalType VARCHAR(25))//
INSERT INTO JournalTypes (JournalType) VALUES ('status'), ('link'), ('photo'), ('file'), ('blog'), ('forum_topic'), ('forum_reply'), ('videoadd'), ('eventcreate'), ('eventattend')//
CREATE OR REPLACE TABLE Journal (JournalID INT AUTO_INCREMENT PRIMARY KEY, PortalID INT, JournalTypeID INT, UserID INT, ProfileID INT, GroupID INT, ObjectKey VARCHAR(255), AccessKey VARCHAR(50), Title VARCHAR(255), Summary TEXT, Body TEXT, ItemData TEXT, DateCreated DATETIME)//
CREATE OR REPLACE TABLE JournalComments (CommentID INT AUTO_INCREMENT PRIMARY KEY, JournalID INT, UserID INT, Comment TEXT, DateCreated DATETIME)//
CREATE OR REPLACE TABLE Relationships (RelationshipID INT PRIMARY KEY, Name VARCHAR(50))//
INSERT INTO Relationships VALUES (1, 'Friends')//
-- Status 2: accepted
CREATE OR REPLACE TABLE UserRelationships (UserRelationshipID INT AUTO_INCREMENT PRIMARY KEY, UserID INT, RelatedUserID INT, RelationshipID INT, Status INT)//

CREATE OR REPLACE PROCEDURE GetUser(pPortalID INT, pUserID INT)
SELECT DisplayName, Photo FROM Users WHERE PortalID = pPortalID AND UserID = pUserID//
CREATE OR REPLACE PROCEDURE UpdateUser(pPortalID INT, pUserID INT, pDisplayName VARCHAR(100), pPhoto VARCHAR(50))
UPDATE Users SET DisplayName = pDisplayName, Photo = pPhoto WHERE PortalID = pPortalID AND UserID = pUserID//
CREATE OR REPLACE PROCEDURE SaveRole(pRoleID INT, pPortalID INT, pRoleName VARCHAR(100), pDescription TEXT, pRoleGroupID INT, pSecurityMode INT, pStatus INT, pIsPublic BOOL, pIconFile VARCHAR(100))
BEGIN
  REPLACE INTO Roles VALUES (NULLIF(pRoleID, -1), pPortalID, pRoleName, pDescription, pRoleGroupID, pSecurityMode, pStatus, pIsPublic, pIconFile);
  SELECT IF(pRoleID = -1, LAST_INSERT_ID(), pRoleID);
END//
CREATE OR REPLACE PROCEDURE UpdateRoleSetting(pRoleID INT, pSettingName VARCHAR(50), pSettingValue TEXT)
REPLACE INTO RoleSettings VALUES (pRoleID, pSettingName, pSettingValue)//
CREATE OR REPLACE PROCEDURE AddUserRole(pUserID INT, pRoleID INT, pStatus INT, pIsOwner BOOL)
INSERT INTO UserRoles VALUES (pUserID, pRoleID, pStatus, pIsOwner)//
CREATE OR REPLACE PROCEDURE AddFile(pPortalID INT, pFolderPath VARCHAR(255), pFileName VARCHAR(255))
BEGIN
  INSERT INTO Files (PortalID, FolderPath, FileName) VALUES (pPortalID, pFolderPath, pFileName) ON DUPLICATE KEY UPDATE FileID = LAST_INSERT_ID(FileID);
  SELECT LAST_INSERT_ID();
END//
CREATE OR REPLACE PROCEDURE GetJournalType(pJournalType VARCHAR(25))
SELECT JournalTypeID, JournalType FROM JournalTypes WHERE JournalType = pJournalType//
CREATE OR REPLACE PROCEDURE SaveJournalItem(pPortalID INT, pJournalTypeID INT, pUserID INT, pProfileID INT, pGroupID INT, pObjectKey VARCHAR(255), pAccessKey VARCHAR(50), pTitle VARCHAR(255), pSummary TEXT, pBody TEXT, pItemData TEXT)
INSERT INTO Journal (PortalID, JournalTypeID, UserID, ProfileID, GroupID, ObjectKey, AccessKey, Title, Summary, Body, ItemData, DateCreated)
VALUES (pPortalID, pJournalTypeID, pUserID, pProfileID, pGroupID, pObjectKey, pAccessKey, pTitle, pSummary, pBody, pItemData, NOW())//
