/*
 * Plain DTOs, one per table, whose property names are the column names TableDAL uses both to read
 * rows and to build INSERT and UPDATE text. Reading copies only the columns that are present and
 * not NULL, converting each value to the property's type (or to the underlying type of a nullable
 * property). A NULL column therefore leaves an int at 0, a string at null and a DateTime at
 * DateTime.MinValue. A property named ID is treated as the auto-increment key and kept out of the
 * inserted and updated column lists; a DTO without one sends all of its properties as INSERT
 * columns.
 */
using System;

namespace Commons.Model
{
    /// <summary>会员及管理员 mem_User</summary>
    public class UserDto
    {
        public int ID { get; set; }
        /// <summary>
        /// UserBLL.GetModelByLoginName matches this column exactly.
        /// </summary>
        public string LoginName { get; set; }
        public string Password { get; set; }
        public string RealName { get; set; }
        public string Phone { get; set; }
        public string Logo { get; set; }
        public int Sex { get; set; }
        public int IsLocked { get; set; }
        public int Status { get; set; }
        public int LoginCount { get; set; }
        /// <summary>
        /// Non-nullable, so a NULL LoginDate leaves DateTime.MinValue rather than null.
        /// </summary>
        public DateTime LoginDate { get; set; }
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// UserBLL.GetPageView filters on this through the SQL name t.CollegeID; unquoted
        /// PostgreSQL identifiers ignore case, so both spellings name the same column.
        /// </summary>
        public int CollegeId { get; set; }
        public string CollegeName { get; set; }
        /// <summary>
        /// Nullable, so a NULL column reads back as null and a null value is written as NULL,
        /// unlike OrderDto.DivideMoney.
        /// </summary>
        public decimal? DivideMoney { get; set; }
    }

    /// <summary>角色 sys_Role</summary>
    public class RoleDto
    {
        /// <summary>
        /// This is the only property, so rows read by RoleBLL.GetUserRoles carry just the role ID
        /// and drop every other sys_Role column.
        /// </summary>
        public int ID { get; set; }
    }

    /// <summary>第三方登录 mem_Oauth</summary>
    public class OauthDto
    {
        /// <summary>
        /// With no ID property, every property here, UserID included, is an INSERT column.
        /// </summary>
        public int UserID { get; set; }
        public string UnionID { get; set; }
        /// <summary>
        /// OpenID together with Server finds the bound member in OauthBLL.GetUidByOpenIDAndServer.
        /// </summary>
        public string OpenID { get; set; }
        public string Server { get; set; }
    }

    /// <summary>站点配置 sys_SiteConfig</summary>
    public class SiteConfigDto
    {
        public int ID { get; set; }
        public string CollegeName { get; set; }
        /// <summary>
        /// Kept as text, just as VolunteerDto.Year is compared as an exact string.
        /// </summary>
        public string VolunteerYear { get; set; }
    }

    /// <summary>学校 edu_College</summary>
    public class CollegeDto
    {
        public int ID { get; set; }
        /// <summary>
        /// Matched by CollegeBLL.GetPageView with LIKE '%text%', and used by CollegeBaseBLL through
        /// the c.Name join for its CollegeName filter.
        /// </summary>
        public string Name { get; set; }
        public string Logo { get; set; }
        public string Banner { get; set; }
        public string EwmImg { get; set; }
        public string WeiXin { get; set; }
        public string WeiXinUrl { get; set; }
        public string Abstract { get; set; }
        public string Circumstances { get; set; }
        public string RecruitStudents { get; set; }
        public int Status { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime UpdateDate { get; set; }
    }

    /// <summary>校区 edu_CollegeArea</summary>
    public class CollegeAreaDto
    {
        public int ID { get; set; }
        /// <summary>
        /// Filtered exactly when CollegeBaseQuery.CollegeID is above 0, and joined to
        /// edu_College.ID for the CollegeName filter.
        /// </summary>
        public int CollegeID { get; set; }
        /// <summary>
        /// Name column for CollegeAreaBLL, so the Name filter becomes a LIKE on t.CollegeAreaName.
        /// </summary>
        public string CollegeAreaName { get; set; }
    }

    /// <summary>院系 edu_CollegeFaculty</summary>
    public class CollegeFacultyDto
    {
        public int ID { get; set; }
        public int CollegeID { get; set; }
        /// <summary>
        /// Name column for CollegeFacultyBLL; CollegeBaseBLL also matches it as
        /// f.CollegeFacultyName when filtering majors by faculty.
        /// </summary>
        public string CollegeFacultyName { get; set; }
    }

    /// <summary>专业 edu_CollegeMajor</summary>
    public class CollegeMajorDto
    {
        public int ID { get; set; }
        public int CollegeID { get; set; }
        /// <summary>
        /// Joined to edu_CollegeFaculty.ID only when a CollegeMajorQuery carries a FacultyName.
        /// </summary>
        public int CollegeFacultyID { get; set; }
        public string MajorName { get; set; }
    }

    /// <summary>年级 edu_CollegeGrade</summary>
    public class CollegeGradeDto
    {
        public int ID { get; set; }
        public int CollegeID { get; set; }
        /// <summary>
        /// Stored as text and used as the name column, so a grade filter is a LIKE match on this
        /// string.
        /// </summary>
        public string Grade { get; set; }
    }

    /// <summary>入团必要资料 edu_CollegeRegisterInfo，各项 1 为必填</summary>
    public class CollegeRegisterInfoDto
    {
        public int ID { get; set; }
        /// <summary>
        /// CollegeRegisterInfoBLL.GetModelByCollegeId returns the lowest-ID row with this value, or
        /// null.
        /// </summary>
        public int CollegeID { get; set; }
        /// <summary>
        /// An int like every item below it, not the person's name.
        /// </summary>
        public int Name { get; set; }
        public int StudentCode { get; set; }
        public int Phone { get; set; }
        public int QQ { get; set; }
        public int WeiXin { get; set; }
        public int Email { get; set; }
        public int CardID { get; set; }
        public int Area { get; set; }
        public int HighSchool { get; set; }
        public int Captain { get; set; }
        public int Status { get; set; }
    }

    /// <summary>入团问题 edu_CollegeRegisterQuestion</summary>
    public class CollegeRegisterQuestionDto
    {
        public int ID { get; set; }
        /// <summary>
        /// CollegeRegisterQuestionBLL.DeleteByCollegeId removes every question carrying this
        /// CollegeID.
        /// </summary>
        public int CollegeID { get; set; }
        public string Question { get; set; }
    }

    /// <summary>高中 edu_HighSchool</summary>
    public class HighSchoolDto
    {
        public int ID { get; set; }
        /// <summary>
        /// HighSchoolBLL pages these rows with no filter; FieldOrder may name any property of this
        /// class.
        /// </summary>
        public string SchoolName { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Area { get; set; }
    }

    /// <summary>志愿者 mem_Volunteer，Status 0 待审/已删 1 通过 3 作废</summary>
    public class VolunteerDto
    {
        /// <summary>
        /// Any property name of this class, in any case, can serve as VolunteerQuery.FilterType;
        /// its column is cast to text for the LIKE, so ID or CreateDate can be matched too.
        /// </summary>
        public int ID { get; set; }
        public int UserID { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// VolunteerBLL compares this exactly whenever the query's School is not null.
        /// </summary>
        public string School { get; set; }
        public string CollegeArea { get; set; }
        public string CollegeFaculty { get; set; }
        public string CollegeGrade { get; set; }
        public string CollegeMajor { get; set; }
        public string StudentCode { get; set; }
        public string CardID { get; set; }
        public string Email { get; set; }
        public string QQ { get; set; }
        public string WeiXin { get; set; }
        public string HighSchool { get; set; }
        public string TargetProvince { get; set; }
        public string TargetCity { get; set; }
        public string TargetArea { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// Compared as an exact string when the query's Year is not blank.
        /// </summary>
        public string Year { get; set; }
        /// <summary>
        /// Rows with 0 are left out when VolunteerQuery.IsResult is 1.
        /// </summary>
        public int Status { get; set; }
        public int IsCaptain { get; set; }
        public int IsApplyCaptain { get; set; }
        public int IsRegister { get; set; }
        public int IsAdjustment { get; set; }
        public int Sex { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime UpdateDate { get; set; }
    }

    /// <summary>志愿者答题 mem_VolunteerQuestion</summary>
    public class VolunteerQuestionDto
    {
        /// <summary>
        /// VolunteerQuestionBLL.DeleteByVolId deletes every row with this VolunteerID; with no ID
        /// property, Add inserts all four properties.
        /// </summary>
        public int VolunteerID { get; set; }
        public int QuestionID { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
    }

    /// <summary>生涯规划报名 mem_CareerPlanStudent</summary>
    public class CareerPlanStudentDto
    {
        public int UserID { get; set; }
        public string Name { get; set; }
        public int Sex { get; set; }
        public string Phone { get; set; }
        public string CardID { get; set; }
        public string QQ { get; set; }
        public string WeiXin { get; set; }
        public string School { get; set; }
        public string Grade { get; set; }
        public string Class { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Area { get; set; }
        public string EmergencyName { get; set; }
        public string EmergencyPhone { get; set; }
        public string FZPerson { get; set; }
        public string Remarks { get; set; }
        public int Status { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>短信验证码 mem_PhoneVerify</summary>
    public class PhoneVerifyDto
    {
        /// <summary>
        /// With no ID property, Add lists all six properties as columns.
        /// </summary>
        public string Phone { get; set; }
        public string Code { get; set; }
        public int IsUse { get; set; }
        public int ItemType { get; set; }
        public int Status { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>资料 shop_Material</summary>
    public class MaterialDto
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string PathUrl { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// MaterialBLL.GetPageView filters on this when the query's CollegeID is above 0.
        /// </summary>
        public int CollegeID { get; set; }
        /// <summary>
        /// Can be named in FieldOrder: "Sort DESC" orders by t.Sort DESC, while a name that is not
        /// a property falls back to t.ID DESC.
        /// </summary>
        public int Sort { get; set; }
        public int Status { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>资料下载记录 mem_MaterialUserDown</summary>
    public class MaterialUserDownDto
    {
        /// <summary>
        /// With no ID property, Add inserts all four properties.
        /// </summary>
        public int ItemID { get; set; }
        public int UserID { get; set; }
        public string Remarks { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>产品 shop_Product</summary>
    public class ProductDto
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string Img { get; set; }
        public int Type { get; set; }
        public decimal Price { get; set; }
        public decimal PriceOrg { get; set; }
        public decimal Commission { get; set; }
        public decimal CommissionLM { get; set; }
        public int LimitCount { get; set; }
        public int IsGoods { get; set; }
        public int Number { get; set; }
        public string Profile { get; set; }
        public string Describe { get; set; }
    }

    /// <summary>产品详情图 shop_ProductImg</summary>
    public class ProductImgDto
    {
        /// <summary>
        /// This is the only property, so rows read from shop_ProductImg carry just the image path.
        /// </summary>
        public string ImgUrl { get; set; }
    }

    /// <summary>订单 shop_Order，Status 0 未支付 1 已支付</summary>
    public class OrderDto
    {
        /// <summary>
        /// Looked up by OrderBLL.GetModel(string); with no ID property, Add inserts it along with
        /// every other property.
        /// </summary>
        public string OrderID { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
        public int ProductID { get; set; }
        public int ProductType { get; set; }
        public int OrderType { get; set; }
        public decimal Money { get; set; }
        public int Pay { get; set; }
        public int Status { get; set; }
        public int Number { get; set; }
        public int IsGoods { get; set; }
        public int IsUse { get; set; }
        /// <summary>
        /// Non-nullable here, unlike UserDto.DivideMoney, so a NULL column leaves 0.
        /// </summary>
        public decimal DivideMoney { get; set; }
        public int IsDivide { get; set; }
        public decimal DivideMoneyLM { get; set; }
        public int IsDivideLM { get; set; }
        public string ExchangeCode { get; set; }
        public string Remarks { get; set; }
        public DateTime CreateDate { get; set; }
    }

    /// <summary>兑换码 shop_ExchangeCode</summary>
    public class ExchangeCodeDto
    {
        /// <summary>
        /// Matched exactly by ExchangeCodeBLL.GetInfoByExchangeCode_Att.
        /// </summary>
        public string ExchangeCode { get; set; }
        public string Batch { get; set; }
        public string Content { get; set; }
        public int Number { get; set; }
        public int Type { get; set; }
        public int ChargeType { get; set; }
        public int Sequence { get; set; }
        /// <summary>
        /// Declared as bool, so the column value goes through Convert.ChangeType to bool when read.
        /// </summary>
        public bool Status { get; set; }
        public bool IsHandle { get; set; }
        public decimal MinMoney { get; set; }
        public decimal SendMoney { get; set; }
        public string DealerCode { get; set; }
        public string CollarUser { get; set; }
        public string CreateName { get; set; }
        public string UseName { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// Nullable, so an unused code can carry NULL in both directions.
        /// </summary>
        public DateTime? UseTime { get; set; }
    }
}
