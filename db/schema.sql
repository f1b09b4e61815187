-- RegistrationSystem schema for PostgreSQL: one table per DTO, unquoted names.
CREATE TABLE mem_User (ID serial PRIMARY KEY, LoginName varchar(50) NOT NULL, Password varchar(100), RealName varchar(50), Phone varchar(20),
  Logo varchar(500), Sex int NOT NULL DEFAULT 0, IsLocked int NOT NULL DEFAULT 0, Status int NOT NULL DEFAULT 1, LoginCount int NOT NULL DEFAULT 0,
  LoginDate timestamp, CreateDate timestamp, CollegeId int NOT NULL DEFAULT 0, CollegeName varchar(100), DivideMoney numeric(18,2));
CREATE TABLE sys_Role (ID serial PRIMARY KEY, RoleName varchar(50) NOT NULL);
CREATE TABLE sys_UserRole (ID serial PRIMARY KEY, UserID int NOT NULL, RoleID int NOT NULL);
CREATE TABLE mem_Oauth (ID serial PRIMARY KEY, UserID int NOT NULL, UnionID varchar(100), OpenID varchar(100), Server varchar(10));
CREATE TABLE sys_SiteConfig (ID serial PRIMARY KEY, CollegeName varchar(100), VolunteerYear varchar(10));
CREATE TABLE edu_College (ID serial PRIMARY KEY, Name varchar(100) NOT NULL, Logo varchar(200), Banner varchar(200), EwmImg varchar(200),
  WeiXin varchar(100), WeiXinUrl varchar(500), Abstract text, Circumstances text, RecruitStudents text, Status int NOT NULL DEFAULT 0,
  CreateDate timestamp, UpdateDate timestamp);
CREATE TABLE edu_CollegeArea (ID serial PRIMARY KEY, CollegeID int NOT NULL, CollegeAreaName varchar(100));
CREATE TABLE edu_CollegeFaculty (ID serial PRIMARY KEY, CollegeID int NOT NULL, CollegeFacultyName varchar(100));
CREATE TABLE edu_CollegeMajor (ID serial PRIMARY KEY, CollegeID int NOT NULL, CollegeFacultyID int NOT NULL, MajorName varchar(100));
CREATE TABLE edu_CollegeGrade (ID serial PRIMARY KEY, CollegeID int NOT NULL, Grade varchar(20));
CREATE TABLE edu_CollegeRegisterInfo (ID serial PRIMARY KEY, CollegeID int NOT NULL, Name int, StudentCode int, Phone int, QQ int, WeiXin int,
  Email int, CardID int, Area int, HighSchool int, Captain int, Status int);
CREATE TABLE edu_CollegeRegisterQuestion (ID serial PRIMARY KEY, CollegeID int NOT NULL, Question varchar(500));
CREATE TABLE edu_HighSchool (ID serial PRIMARY KEY, SchoolName varchar(100), Province varchar(50), City varchar(50), Area varchar(50));
CREATE TABLE mem_Volunteer (ID serial PRIMARY KEY, UserID int NOT NULL DEFAULT 0, Name varchar(50), Phone varchar(20), School varchar(100),
  CollegeArea varchar(100), CollegeFaculty varchar(100), CollegeGrade varchar(20), CollegeMajor varchar(100), StudentCode varchar(50),
  CardID varchar(30), Email varchar(100), QQ varchar(20), WeiXin varchar(50), HighSchool varchar(100), TargetProvince varchar(50),
  TargetCity varchar(50), TargetArea varchar(50), Remarks varchar(500), Year varchar(10), Status int NOT NULL DEFAULT 0,
  IsCaptain int NOT NULL DEFAULT 0, IsApplyCaptain int NOT NULL DEFAULT 0, IsRegister int NOT NULL DEFAULT 0, IsAdjustment int NOT NULL DEFAULT 0,
  Sex int NOT NULL DEFAULT 0, CreateDate timestamp, UpdateDate timestamp);
CREATE TABLE mem_VolunteerQuestion (ID serial PRIMARY KEY, VolunteerID int NOT NULL, QuestionID int NOT NULL, Question varchar(500), Answer text);
CREATE TABLE mem_CareerPlanStudent (ID serial PRIMARY KEY, UserID int NOT NULL, Name varchar(50), Sex int, Phone varchar(20), CardID varchar(30),
  QQ varchar(20), WeiXin varchar(50), School varchar(100), Grade varchar(20), Class varchar(50), Province varchar(50), City varchar(50),
  Area varchar(50), EmergencyName varchar(50), EmergencyPhone varchar(20), FZPerson varchar(50), Remarks varchar(500), Status int NOT NULL DEFAULT 0,
  CreateDate timestamp);
CREATE TABLE mem_PhoneVerify (ID serial PRIMARY KEY, Phone varchar(20), Code varchar(10), IsUse int NOT NULL DEFAULT 0, ItemType int NOT NULL DEFAULT 0,
  Status int NOT NULL DEFAULT 0, CreateDate timestamp);
CREATE TABLE shop_Material (ID serial PRIMARY KEY, Title varchar(200), PathUrl varchar(200), Remarks varchar(500), CollegeID int NOT NULL DEFAULT 0,
  Sort int NOT NULL DEFAULT 0, Status int NOT NULL DEFAULT 1, CreateDate timestamp);
CREATE TABLE mem_MaterialUserDown (ID serial PRIMARY KEY, ItemID int NOT NULL, UserID int NOT NULL, Remarks varchar(500), CreateDate timestamp);
CREATE TABLE shop_Product (ID serial PRIMARY KEY, Title varchar(200), Img varchar(200), Type int NOT NULL DEFAULT 0, Price numeric(18,2) NOT NULL DEFAULT 0,
  PriceOrg numeric(18,2) NOT NULL DEFAULT 0, Commission numeric(18,4) NOT NULL DEFAULT 0, CommissionLM numeric(18,4) NOT NULL DEFAULT 0,
  LimitCount int NOT NULL DEFAULT 0, IsGoods int NOT NULL DEFAULT 0, Number int NOT NULL DEFAULT 0, Profile varchar(500), Describe text,
  Status int NOT NULL DEFAULT 1, Sort int NOT NULL DEFAULT 0);
CREATE TABLE shop_ProductImg (ID serial PRIMARY KEY, ItemID int NOT NULL, ImgUrl varchar(200), Sort int NOT NULL DEFAULT 0);
CREATE TABLE shop_Order (ID serial PRIMARY KEY, OrderID varchar(20) NOT NULL UNIQUE, UserID int NOT NULL, UserName varchar(50), ProductID int NOT NULL,
  ProductType int, OrderType int, Money numeric(18,2), Pay int, Status int NOT NULL DEFAULT 0, Number int, IsGoods int, IsUse int NOT NULL DEFAULT 0,
  DivideMoney numeric(18,2), IsDivide int, DivideMoneyLM numeric(18,2), IsDivideLM int, ExchangeCode varchar(20), Remarks varchar(500),
  CreateDate timestamp);
CREATE TABLE shop_ExchangeCode (ID serial PRIMARY KEY, ExchangeCode varchar(20) NOT NULL UNIQUE, Batch varchar(20), Content varchar(200), Number int,
  Type int, ChargeType int, Sequence int, Status boolean, IsHandle boolean, MinMoney numeric(18,2), SendMoney numeric(18,2), DealerCode varchar(50),
  CollarUser varchar(50), CreateName varchar(50), UseName varchar(50), StartTime timestamp, EndTime timestamp, CreateTime timestamp, UseTime timestamp);

-- Seed: site config row 1, the roles the code assigns, one administrator (admin / admin888).
INSERT INTO sys_SiteConfig (ID, CollegeName, VolunteerYear) VALUES (1, '示范大学', '2026');
SELECT setval('sys_siteconfig_id_seq', 1);
INSERT INTO sys_Role (ID, RoleName) VALUES (1, '管理员'), (2, '会员');
SELECT setval('sys_role_id_seq', 2);
INSERT INTO edu_College (Name, Status, CreateDate, UpdateDate) VALUES ('示范大学', 1, now(), now());
-- The defaults every new college gets (CollegeSchoolEdit.AddGrade, AddRegInfo, AddRegQues).
INSERT INTO edu_CollegeGrade (CollegeID, Grade) VALUES (1, '2020级'), (1, '2019级'), (1, '2018级'), (1, '2017级'), (1, '2016级');
INSERT INTO edu_CollegeRegisterInfo (CollegeID, Name, StudentCode, Phone, QQ, WeiXin, Email, CardID, Area, HighSchool, Captain, Status)
  VALUES (1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1);
INSERT INTO edu_CollegeRegisterQuestion (CollegeID, Question) VALUES (1, '个人简介'), (1, '志愿服务经历'), (1, '活动策划或团队合作经历'), (1, '骨干工作构想');
INSERT INTO mem_User (LoginName, Password, RealName, Phone, Status, LoginDate, CreateDate)
  VALUES ('admin', '7FEF6171469E80D32C0559F88B377245', '管理员', '', 1, now(), now());
INSERT INTO sys_UserRole (UserID, RoleID) VALUES (1, 1);
