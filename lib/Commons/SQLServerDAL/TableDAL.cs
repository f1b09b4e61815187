/*
 * Generic table access for PostgreSQL through Npgsql and DbHelper, where the properties of T are
 * read once per closed type and serve as both column names and parameter names. Reads go through
 * Query, which copies each non-NULL column of the same name into a new T. Writes build INSERT and
 * UPDATE text from every property except ID. Subclasses pass their table name to the constructor
 * and build pagers from GetPage, Like and ColumnName; ColumnName restricts caller-given column
 * names to the properties of T. Every value these helpers add goes through a parameter, and null
 * is sent as DBNull.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Commons.Query;
using Npgsql;
using Wshelper;

namespace Commons.SQLServerDAL
{
    /// <summary>
    /// 按属性名把 DTO 映射到同名表列的数据访问类；表都有自增主键 ID。
    /// where / orderBy 文本照调用方给出的原样执行，新拼的条件一律用参数。
    /// </summary>
    public class TableDAL<T> where T : class, new()
    {
        /// <summary>
        /// Reflection order here sets both the INSERT column order and the order in which Query
        /// fills properties.
        /// </summary>
        private static readonly PropertyInfo[] Properties = typeof(T).GetProperties();
        /// <summary>
        /// Null when T has no ID property, in which case Columns holds every property.
        /// </summary>
        private static readonly PropertyInfo Key = typeof(T).GetProperty("ID");
        private static readonly PropertyInfo[] Columns = Properties.Where(p => p != Key).ToArray();

        protected readonly string Table;

        public TableDAL(string table)
        {
            Table = table;
        }

        /// <summary>
        /// The where and orderBy text is appended exactly as given; top 5 adds LIMIT 5, while null
        /// leaves the row count unlimited.
        /// </summary>
        public List<T> GetList(int? top, string where, string orderBy)
        {
            var sql = new StringBuilder("SELECT * FROM " + Table);
            if (!string.IsNullOrWhiteSpace(where))
            {
                sql.Append(" WHERE " + where);
            }
            if (!string.IsNullOrWhiteSpace(orderBy))
            {
                sql.Append(" ORDER BY " + orderBy);
            }
            if (top.HasValue)
            {
                sql.Append(" LIMIT " + top.Value);
            }
            return Query(sql.ToString(), null);
        }

        public T GetModel(int id)
        {
            return FirstBy(new Dictionary<string, object> { { "ID", id } });
        }

        /// <summary>新增一行，返回新 ID</summary>
        public int Add(T model)
        {
            // The column list and the @-parameter list come from the same Columns sequence, so
            // they line up by position.
            string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2}) RETURNING ID", Table,
                string.Join(", ", Columns.Select(p => p.Name)), string.Join(", ", Columns.Select(p => "@" + p.Name)));
            return Convert.ToInt32(DbHelper.ExecuteScalar(sql, Parameters(model, Columns)));
        }

        public bool Update(T model)
        {
            string sql = string.Format("UPDATE {0} SET {1} WHERE ID = @ID", Table, string.Join(", ", Columns.Select(p => p.Name + " = @" + p.Name)));
            // Key is appended to the parameters so that @ID is bound; the result is true only when
            // a row with that ID existed.
            return DbHelper.ExecuteNonQuery(sql, Parameters(model, Columns.Concat(new[] { Key }))) > 0;
        }

        public bool Delete(int id)
        {
            return DeleteBy(new Dictionary<string, object> { { "ID", id } }) > 0;
        }

        /// <summary>各列等于给定值的第一行（按 ID），没有为 null</summary>
        protected T FirstBy(IDictionary<string, object> values)
        {
            // ORDER BY ID keeps the pick stable when several rows match; no match gives null
            // through FirstOrDefault.
            return Query("SELECT * FROM " + Table + " WHERE " + Equal(values) + " ORDER BY ID LIMIT 1", values).FirstOrDefault();
        }

        /// <summary>删除各列等于给定值的行，返回删除的行数</summary>
        protected int DeleteBy(IDictionary<string, object> values)
        {
            return Execute("DELETE FROM " + Table + " WHERE " + Equal(values), values);
        }

        protected List<T> Query(string sql, IDictionary<string, object> parameters)
        {
            var list = new List<T>();
            // Only the first result table is read.
            foreach (DataRow row in DbHelper.ExecuteDataset(sql, Parameters(parameters)).Tables[0].Rows)
            {
                var model = new T();
                foreach (PropertyInfo p in Properties)
                {
                    // A column that is absent from the result or NULL is skipped, so its property
                    // keeps its default value.
                    if (row.Table.Columns.Contains(p.Name) && row[p.Name] != DBNull.Value)
                    {
                        // A nullable property is converted to its underlying type, so a numeric
                        // value bound for decimal? is converted to decimal first.
                        p.SetValue(model, Convert.ChangeType(row[p.Name], Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType));
                    }
                }
                list.Add(model);
            }
            return list;
        }

        protected int Execute(string sql, IDictionary<string, object> parameters)
        {
            return DbHelper.ExecuteNonQuery(sql, Parameters(parameters));
        }

        /// <summary>
        /// 分页：from 中主表别名为 t；fieldOrder 只接受本 DTO 的列名，可带 DESC，默认按 ID 倒序。
        /// </summary>
        protected PagingDataSet<T> GetPage(string from, string where, IDictionary<string, object> parameters, PageQuery query)
        {
            // The count and the page share one FROM/WHERE text and one parameter set, so
            // TotalRecords counts exactly the filtered rows.
            string sql = " FROM " + from + " WHERE " + where;
            var page = new PagingDataSet<T>();
            page.TotalRecords = Convert.ToInt32(DbHelper.ExecuteScalar("SELECT COUNT(*)" + sql, Parameters(parameters)));
            page.Records = Query("SELECT t.*" + sql + " ORDER BY " + OrderBy(query.FieldOrder)
                + " LIMIT " + query.PageSize + " OFFSET " + (query.PageIndex - 1) * query.PageSize, parameters);
            return page;
        }

        /// <summary>按 ID 倒序分页；collegeId 大于 0 时只查 CollegeID 为它的行</summary>
        protected PagingDataSet<T> GetPage(PageQuery query, int collegeId)
        {
            var parameters = new Dictionary<string, object>();
            if (collegeId > 0)
            {
                parameters["CollegeID"] = collegeId;
            }
            // With collegeId 0 the WHERE is 1=1 and no parameter is added.
            return GetPage(Table + " t", collegeId > 0 ? "t.CollegeID = @CollegeID" : "1=1", parameters, query);
        }

        /// <summary>value 非空时加一个 column LIKE '%value%' 条件</summary>
        protected static void Like(StringBuilder where, IDictionary<string, object> parameters, string column, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                where.Append(" AND " + column + " LIKE @" + name);
                // The value is trimmed before it is wrapped, so " ab " binds as %ab%.
                parameters[name] = "%" + value.Trim() + "%";
            }
        }

        /// <summary>本 DTO 的属性名（不分大小写），不是则为 null</summary>
        protected static string ColumnName(string name)
        {
            // Returns the property's own spelling, so "sort" yields "Sort".
            return Properties.Select(p => p.Name).FirstOrDefault(n => n.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private static string Equal(IDictionary<string, object> values)
        {
            // Each key is both the column name and the parameter name: {OpenID, Server} gives
            // OpenID = @OpenID AND Server = @Server.
            return string.Join(" AND ", values.Keys.Select(k => k + " = @" + k));
        }

        private static string OrderBy(string fieldOrder)
        {
            // "Sort desc" gives t.Sort DESC and "Sort" gives t.Sort; null, "Sort asc", an unknown
            // name or a doubled space (three parts) falls back to t.ID DESC.
            string[] parts = (fieldOrder ?? "").Trim().Split(' ');
            string column = ColumnName(parts[0]);
            if (column == null || parts.Length > 2 || (parts.Length == 2 && !parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase)))
            {
                return "t.ID DESC";
            }
            return "t." + column + (parts.Length == 2 ? " DESC" : "");
        }

        private static NpgsqlParameter[] Parameters(T model, IEnumerable<PropertyInfo> properties)
        {
            // Each property's value on the model becomes a parameter named after that property.
            return Parameters(properties.ToDictionary(p => p.Name, p => p.GetValue(model)));
        }

        private static NpgsqlParameter[] Parameters(IDictionary<string, object> parameters)
        {
            // A null dictionary gives no parameters; null values are sent as DBNull so they write
            // NULL.
            return parameters == null ? new NpgsqlParameter[0]
                : parameters.Select(kv => new NpgsqlParameter(kv.Key, kv.Value ?? DBNull.Value)).ToArray();
        }
    }
}
