-- ActiveSocialMigrator install script (MariaDB): the group -> role map and the procedures of Data/GroupsDB, JournalDB and FriendsDB.
DELIMITER //
CREATE OR REPLACE TABLE ActiveSocialMigrator_GroupMap (GroupId INT PRIMARY KEY, RoleId INT)//

CREATE OR REPLACE PROCEDURE ActiveSocialMigrator_Group_Get(pGroupId INT, pPortalId INT)
SELECT g.*, u.DisplayName AS OwnerDisplayName FROM activesocial_Groups g LEFT JOIN Users u ON u.UserID = g.GroupOwnerId
WHERE g.GroupId = pGroupId AND g.PortalId = pPortalId//

CREATE OR REPLACE PROCEDURE ActiveSocialMigrator_CreateGroupMap(pGroupId INT, pRoleId INT)
REPLACE INTO ActiveSocialMigrator_GroupMap VALUES (pGroupId, pRoleId)//

CREATE OR REPLACE PROCEDURE ActiveSocialMigrator_GetGroupId(pGroupId INT)
SELECT IFNULL((SELECT RoleId FROM ActiveSocialMigrator_GroupMap WHERE GroupId = pGroupId), -1)//

CREATE OR REPLACE PROCEDURE ActiveSocialMigrator_Groups_Members_List(pGroupId INT, pPortalId INT, pMemberStatus INT, pRowIndex INT, pMaxRows INT)
SELECT m.UserId FROM activesocial_GroupMembers m JOIN activesocial_Groups g ON g.GroupId = m.GroupId
WHERE m.GroupId = pGroupId AND g.PortalId = pPortalId AND m.MemberStatus = pMemberStatus ORDER BY m.UserId LIMIT pRowIndex, pMaxRows//

CREATE OR REPLACE PROCEDURE ActiveSocialMigrator_JournalList(pPortalId INT, pProfileId INT, pGroupId INT, pJournalId INT, pRowIndex INT, pMaxRows INT, pJournalType VARCHAR(50))
SELECT j.*, COUNT(*) OVER() AS ItemCount FROM activesocial_Journal j
WHERE j.PortalId = pPortalId AND pProfileId IN (-1, j.ProfileUserId) AND pGroupId IN (-1, j.GroupId) AND pJournalId IN (-1, j.JournalId) AND pJournalType IN ('', j.JournalType)
ORDER BY j.DateCreated DESC, j.JournalId DESC LIMIT pRowIndex, pMaxRows//

CREATE OR REPLACE PROCEDURE ActiveSocialMigrator_JournalItems(pJournalId INT)
SELECT * FROM activesocial_JournalItems WHERE JournalId = pJournalId ORDER BY ItemId//

CREATE OR REPLACE PROCEDURE ActiveSocialMigrator_UpdateJournalDates(pJournalId INT, pDateCreated DATETIME)
UPDATE Journal SET DateCreated = pDateCreated WHERE ObjectKey = CONCAT('AS', pJournalId)//

CREATE OR REPLACE PROCEDURE ActiveSocialMigrator_MoveComments(pJournalId INT)
INSERT INTO JournalComments (JournalID, UserID, Comment, DateCreated)
SELECT j.JournalID, c.UserId, c.Comment, c.DateCreated FROM activesocial_JournalComments c JOIN Journal j ON j.ObjectKey = CONCAT('AS', pJournalId)
WHERE c.JournalId = pJournalId ORDER BY c.CommentId//

-- Each friendship becomes an accepted (2) Friends relationship.
CREATE OR REPLACE PROCEDURE ActiveSocialMigrator_MoveFriends()
INSERT INTO UserRelationships (UserID, RelatedUserID, RelationshipID, Status)
SELECT f.UserId, f.FriendId, r.RelationshipID, 2 FROM activesocial_Friends f JOIN Relationships r ON r.Name = 'Friends'//
