/*
 * Binds each DTO to its table by passing the table name to TableDAL, and adds lookups and pagers
 * on top of the TableDAL helpers. Lookups pass a column-to-value dictionary to FirstBy or
 * DeleteBy, so each key serves as both column name and parameter name, and FirstBy returns the
 * lowest-ID match or null. Pagers start from the WHERE text "1=1" so that each filter can be
 * appended as " AND ..." with its value in a parameter. They then call GetPage with the main table
 * aliased t. Most filters are left out when their query value is 0 or blank.
 */
using System.Collections.Generic;
using System.Text;
using Commons.Model;
using Commons.Query;
using Commons.SQLServerDAL;

namespace Commons.BLL
{
    public class UserBLL : TableDAL<UserDto>
    {
        public UserBLL() : base("mem_User") { }

        /// <summary>管理员列表：CollegeID 大于 0 时只查该校的帐号</summary>
        public PagingDataSet<UserDto> GetPageView(CollegeBaseQuery query)
        {
            // Ordered by FieldOrder when it names a UserDto property, otherwise by t.ID DESC, so
            // the newest accounts come first.
            return GetPage(query, query.CollegeID);
        }

        public UserDto GetUserByID(int id)
        {
            return GetModel(id);
        }

        public UserDto GetModelByLoginName(string loginName)
        {
            // Exact match on LoginName; returns null when no row matches, and the row with the
            // lowest ID when several share the name.
            return FirstBy(new Dictionary<string, object> { { "LoginName", loginName } });
        }
    }

    /// <summary>角色及用户角色 sys_UserRole</summary>
    public class RoleBLL : TableDAL<RoleDto>
    {
        public RoleBLL() : base("sys_Role") { }

        public void AddUserRole(int userId, int roleId)
        {
            // NOT EXISTS turns the insert into a no-op when the pair is already there, so repeated
            // calls leave a single row.
            Execute("INSERT INTO sys_UserRole (UserID, RoleID) SELECT @UserID, @RoleID WHERE NOT EXISTS (SELECT 1 FROM sys_UserRole WHERE UserID = @UserID AND RoleID = @RoleID)", UserRole(userId, roleId));
        }

        public void RemoveUserRole(int userId, int roleId)
        {
            // Deletes by the pair; a pair that does not exist deletes zero rows and returns
            // normally.
            Execute("DELETE FROM sys_UserRole WHERE UserID = @UserID AND RoleID = @RoleID", UserRole(userId, roleId));
        }

        public List<RoleDto> GetUserRoles(int userId)
        {
            // Joins through sys_UserRole and maps only RoleDto.ID; roles come back in ascending ID
            // order, and a user with no roles gets an empty list.
            return Query("SELECT t.* FROM sys_Role t JOIN sys_UserRole ur ON ur.RoleID = t.ID WHERE ur.UserID = @UserID ORDER BY t.ID", UserRole(userId, 0));
        }

        private static Dictionary<string, object> UserRole(int userId, int roleId)
        {
            // Keys are the parameter names that the SQL in the three methods above refers to.
            return new Dictionary<string, object> { { "UserID", userId }, { "RoleID", roleId } };
        }
    }

    public class OauthBLL : TableDAL<OauthDto>
    {
        public OauthBLL() : base("mem_Oauth") { }

        /// <summary>已绑定的会员 ID，没有为 0</summary>
        public int GetUidByOpenIDAndServer(string openId, string server)
        {
            var model = FirstBy(new Dictionary<string, object> { { "OpenID", openId }, { "Server", server } });
            // Returns 0 when no row matches both OpenID and Server; when several match, returns
            // the UserID of the lowest-ID row.
            return model == null ? 0 : model.UserID;
        }

        public OauthDto GetModelByUserID(int userId, string server)
        {
            // Null when the user has no binding for that server.
            return FirstBy(new Dictionary<string, object> { { "UserID", userId }, { "Server", server } });
        }
    }

    public class SiteConfigBLL : TableDAL<SiteConfigDto>
    {
        public SiteConfigBLL() : base("sys_SiteConfig") { }
    }

    public class CollegeBLL : TableDAL<CollegeDto>
    {
        public CollegeBLL() : base("edu_College") { }

        public PagingDataSet<CollegeDto> GetPageView(CollegeQuery query)
        {
            var where = new StringBuilder("1=1");
            var parameters = new Dictionary<string, object>();
            // An ID above 0 restricts the page to one college; the Name filter below adds a LIKE
            // '%name%' on t.Name.
            if (query.ID > 0)
            {
                where.Append(" AND t.ID = @ID");
                parameters["ID"] = query.ID;
            }
            Like(where, parameters, "t.Name", "Name", query.Name);
            // The table is aliased t because GetPage selects t.* and orders by t-prefixed columns.
            return GetPage(Table + " t", where.ToString(), parameters, query);
        }
    }

    /// <summary>校区、院系、专业、年级：按学校、名称及学校名称分页</summary>
    public abstract class CollegeBaseBLL<T> : TableDAL<T> where T : class, new()
    {
        /// <summary>
        /// Set per subclass to the column the Name filter matches, e.g. MajorName for
        /// CollegeMajorBLL.
        /// </summary>
        private readonly string _nameColumn;

        protected CollegeBaseBLL(string table, string nameColumn) : base(table)
        {
            _nameColumn = nameColumn;
        }

        public PagingDataSet<T> GetPageView(CollegeBaseQuery query)
        {
            // The college join is always present so that the CollegeName filter can use c.Name. It
            // is a LEFT join, so rows whose college is missing still appear when no CollegeName
            // filter is set.
            var from = new StringBuilder(Table + " t LEFT JOIN edu_College c ON c.ID = t.CollegeID");
            var where = new StringBuilder("1=1");
            var parameters = new Dictionary<string, object>();
            if (query.CollegeID > 0)
            {
                where.Append(" AND t.CollegeID = @CollegeID");
                parameters["CollegeID"] = query.CollegeID;
            }
            // Separate parameter names ("Name", "CollegeName", "FacultyName") keep the filters
            // from overwriting each other in the shared dictionary.
            Like(where, parameters, "t." + _nameColumn, "Name", query.Name);
            Like(where, parameters, "c.Name", "CollegeName", query.CollegeName);
            // The faculty join is added only for a CollegeMajorQuery with a FacultyName; it joins
            // on t.CollegeFacultyID, a column that CollegeMajorDto carries.
            var majorQuery = query as CollegeMajorQuery;
            if (majorQuery != null && !string.IsNullOrWhiteSpace(majorQuery.FacultyName))
            {
                from.Append(" LEFT JOIN edu_CollegeFaculty f ON f.ID = t.CollegeFacultyID");
                Like(where, parameters, "f.CollegeFacultyName", "FacultyName", majorQuery.FacultyName);
            }
            return GetPage(from.ToString(), where.ToString(), parameters, query);
        }
    }

    public class CollegeAreaBLL : CollegeBaseBLL<CollegeAreaDto>
    {
        public CollegeAreaBLL() : base("edu_CollegeArea", "CollegeAreaName") { }
    }

    public class CollegeFacultyBLL : CollegeBaseBLL<CollegeFacultyDto>
    {
        public CollegeFacultyBLL() : base("edu_CollegeFaculty", "CollegeFacultyName") { }
    }

    public class CollegeMajorBLL : CollegeBaseBLL<CollegeMajorDto>
    {
        public CollegeMajorBLL() : base("edu_CollegeMajor", "MajorName") { }
    }

    public class CollegeGradeBLL : CollegeBaseBLL<CollegeGradeDto>
    {
        /// <summary>
        /// Grade is the name column here, so the Name filter is a LIKE on t.Grade.
        /// </summary>
        public CollegeGradeBLL() : base("edu_CollegeGrade", "Grade") { }
    }

    public class CollegeRegisterInfoBLL : TableDAL<CollegeRegisterInfoDto>
    {
        public CollegeRegisterInfoBLL() : base("edu_CollegeRegisterInfo") { }

        public CollegeRegisterInfoDto GetModelByCollegeId(int collegeId)
        {
            // Returns the lowest-ID row for the college, or null when it has none.
            return FirstBy(new Dictionary<string, object> { { "CollegeID", collegeId } });
        }
    }

    public class CollegeRegisterQuestionBLL : TableDAL<CollegeRegisterQuestionDto>
    {
        public CollegeRegisterQuestionBLL() : base("edu_CollegeRegisterQuestion") { }

        public void DeleteByCollegeId(int collegeId)
        {
            // Removes every question row of the college; a college with no questions deletes
            // nothing.
            DeleteBy(new Dictionary<string, object> { { "CollegeID", collegeId } });
        }
    }

    public class HighSchoolBLL : TableDAL<HighSchoolDto>
    {
        public HighSchoolBLL() : base("edu_HighSchool") { }

        public PagingDataSet<HighSchoolDto> GetPageView(PageQuery query)
        {
            // A collegeId of 0 means no CollegeID filter: every high school is listed, newest
            // first unless FieldOrder names a HighSchoolDto property.
            return GetPage(query, 0);
        }
    }

    public class VolunteerBLL : TableDAL<VolunteerDto>
    {
        public VolunteerBLL() : base("mem_Volunteer") { }

        /// <summary>FilterType 为志愿者的列名，按 FilterValue 模糊匹配</summary>
        public PagingDataSet<VolunteerDto> GetPageView(VolunteerQuery query)
        {
            var where = new StringBuilder("1=1");
            var parameters = new Dictionary<string, object>();
            // Only null skips this filter; an empty string still filters for t.School = ''.
            if (query.School != null)
            {
                where.Append(" AND t.School = @School");
                parameters["School"] = query.School;
            }
            if (!string.IsNullOrWhiteSpace(query.Year))
            {
                where.Append(" AND t.Year = @Year");
                parameters["Year"] = query.Year;
            }
            // Any IsResult other than 1 keeps rows of every status.
            if (query.IsResult == 1)
            {
                where.Append(" AND t.Status <> 0");
            }
            // FilterType is matched against VolunteerDto property names without regard to case;
            // null or an unknown name yields null, and no filter is added.
            string column = ColumnName(query.FilterType ?? "");
            if (column != null)
            {
                // The CAST to text lets numeric and date columns be LIKE-matched. For example,
                // FilterType "phone" with FilterValue "123" adds CAST(t.Phone AS text) LIKE
                // @FilterValue, bound as %123%.
                Like(where, parameters, "CAST(t." + column + " AS text)", "FilterValue", query.FilterValue);
            }
            return GetPage(Table + " t", where.ToString(), parameters, query);
        }
    }

    public class VolunteerQuestionBLL : TableDAL<VolunteerQuestionDto>
    {
        public VolunteerQuestionBLL() : base("mem_VolunteerQuestion") { }

        public void DeleteByVolId(int volunteerId)
        {
            // Deletes every answer row of that volunteer.
            DeleteBy(new Dictionary<string, object> { { "VolunteerID", volunteerId } });
        }
    }

    public class CareerPlanStudentBLL : TableDAL<CareerPlanStudentDto>
    {
        public CareerPlanStudentBLL() : base("mem_CareerPlanStudent") { }
    }

    public class PhoneVerifyBLL : TableDAL<PhoneVerifyDto>
    {
        public PhoneVerifyBLL() : base("mem_PhoneVerify") { }
    }

    public class MaterialBLL : TableDAL<MaterialDto>
    {
        public MaterialBLL() : base("shop_Material") { }

        /// <summary>资料列表：CollegeID 大于 0 时只查该校的资料</summary>
        public PagingDataSet<MaterialDto> GetPageView(CollegeBaseQuery query)
        {
            // Ordered by FieldOrder when it names a MaterialDto property, otherwise newest ID
            // first.
            return GetPage(query, query.CollegeID);
        }
    }

    public class MaterialUserDownBLL : TableDAL<MaterialUserDownDto>
    {
        public MaterialUserDownBLL() : base("mem_MaterialUserDown") { }
    }

    public class ProductBLL : TableDAL<ProductDto>
    {
        public ProductBLL() : base("shop_Product") { }
    }

    public class ProductImgBLL : TableDAL<ProductImgDto>
    {
        public ProductImgBLL() : base("shop_ProductImg") { }
    }

    public class OrderBLL : TableDAL<OrderDto>
    {
        public OrderBLL() : base("shop_Order") { }

        /// <summary>按订单号取订单</summary>
        public OrderDto GetModel(string orderId)
        {
            // Overloads the inherited GetModel(int): this version matches the OrderID column and
            // returns the lowest-ID match or null.
            return FirstBy(new Dictionary<string, object> { { "OrderID", orderId } });
        }
    }

    public class ExchangeCodeBLL : TableDAL<ExchangeCodeDto>
    {
        public ExchangeCodeBLL() : base("shop_ExchangeCode") { }

        public int Add_Att(ExchangeCodeDto model)
        {
            // Returns the ID that the INSERT's RETURNING clause hands back.
            return Add(model);
        }

        public ExchangeCodeDto GetInfoByExchangeCode_Att(string exchangeCode)
        {
            // Exact match on ExchangeCode; null when no such code exists.
            return FirstBy(new Dictionary<string, object> { { "ExchangeCode", exchangeCode } });
        }
    }
}
