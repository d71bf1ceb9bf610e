-- 创建项目页面的表和数据
CREATE DATABASE wa CHARACTER SET utf8mb4;
CREATE USER wa@localhost IDENTIFIED BY 'wa';
GRANT ALL ON wa.* TO wa@localhost;
USE wa;
CREATE TABLE Project (ProjectID INT AUTO_INCREMENT PRIMARY KEY, ProjectName TEXT, Goal DECIMAL(18,2), DueDate DATETIME, CityCode TEXT, Description TEXT,
  DetailDesc TEXT, VideoCode TEXT, ADContent TEXT, ADPhoto TEXT, BackEmail TEXT, CancelEmail TEXT, CategoryID TEXT, CategoryDesc TEXT, UserID INT,
  CreationCode TEXT, Editor TEXT, Status TEXT, CreateTime DATETIME);
CREATE TABLE ProjectReward (ID INT AUTO_INCREMENT PRIMARY KEY, ProjectID INT, Amount DECIMAL(18,2), Description TEXT, Quantity INT);
CREATE TABLE ProjectFAQ (ID INT AUTO_INCREMENT PRIMARY KEY, ProjectID INT, QuestionTitle TEXT, Answer TEXT, Sequnce INT, LastUpdate DATETIME);
CREATE TABLE ProjectADPhoto (ID INT AUTO_INCREMENT PRIMARY KEY, ProjectID INT, Addr TEXT);
CREATE TABLE ProjectProposal (ProposalID INT AUTO_INCREMENT PRIMARY KEY, CatetoryID INT, CategoryDesc TEXT);
CREATE TABLE ProjectCreationCode (CreateCode VARCHAR(50) PRIMARY KEY, ProposalID INT, Editor TEXT, IsUsed BOOL);
CREATE TABLE Active (ID INT AUTO_INCREMENT PRIMARY KEY, ActiveTypeId INT, ProjectId INT, UserId INT, OccurDate DATETIME);
CREATE TABLE Message (ID INT AUTO_INCREMENT PRIMARY KEY, Content TEXT, CreatedBy TEXT, CreatedTime DATETIME, `From` INT, `To` INT,
  MsgCategory TEXT, ProjectId INT, ProposalId INT, Status TEXT);
CREATE TABLE `User` (UserID INT PRIMARY KEY, Email TEXT, NickName TEXT);
CREATE TABLE PageMaintenance (PageKey VARCHAR(100) PRIMARY KEY, Content TEXT);
CREATE TABLE DataAuthorization (UserID INT, CategoryID TEXT);
CREATE TABLE City (CityID INT PRIMARY KEY, CityName TEXT);
INSERT INTO PageMaintenance VALUES ('PROJECT_CREATE_EDIT_BASEINFO_FAQ', '填写名称、目标、周期和地点。'),
  ('PROJECT_CREATE_EDIT_DESCRIPTION_FAQ', '用文字和视频介绍项目。'), ('PROJECT_CREATE_EDIT_REWARD_FAQ', '为支持金额设置回报。'),
  ('PROJECT_CREATE_EDIT_EMAIL_FAQ', '支持者付款和取消时收到的邮件。'), ('PROJECT_CREATE_EDIT_FAQ_FAQ', '回答支持者常问的问题。'),
  ('PROJECT_CREATE_EDIT_AD_FAQ', '项目的宣传文字和图片。');
INSERT INTO City VALUES (110100, '北京'), (330100, '杭州');
