/*
 * Carries paging and filter input for the BLL pagers. TableDAL.GetPage turns PageIndex and
 * PageSize into LIMIT and OFFSET and checks FieldOrder against the DTO's properties.
 */
using System.Collections.Generic;

namespace Commons.Query
{
    /// <summary>一页数据及总条数</summary>
    public class PagingDataSet<T>
    {
        /// <summary>
        /// Counts all rows matching the filters, not just this page.
        /// </summary>
        public int TotalRecords { get; set; }
        public IEnumerable<T> Records { get; set; }
    }

    /// <summary>分页查询的公共条件，PageIndex 从 1 开始</summary>
    public abstract class PageQuery
    {
        /// <summary>
        /// PageIndex 2 with PageSize 10 yields LIMIT 10 OFFSET 10.
        /// </summary>
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        /// <summary>
        /// A property name, optionally followed by DESC; anything else orders by t.ID DESC.
        /// </summary>
        public string FieldOrder { get; set; }
    }

    /// <summary>学校列表：ID 大于 0 时只查该校</summary>
    public class CollegeQuery : PageQuery
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>校区、院系、年级列表：CollegeID 0 为不限学校</summary>
    public class CollegeBaseQuery : PageQuery
    {
        public int CollegeID { get; set; }
        public string Name { get; set; }
        public string CollegeName { get; set; }
    }

    /// <summary>专业列表</summary>
    public class CollegeMajorQuery : CollegeBaseQuery
    {
        /// <summary>
        /// Read only when the query is passed as this type; it adds a join to edu_CollegeFaculty.
        /// </summary>
        public string FacultyName { get; set; }
    }

    /// <summary>志愿者列表：IsResult 1 为只查未删除的结果</summary>
    public class VolunteerQuery : PageQuery
    {
        public string School { get; set; }
        public string Year { get; set; }
        public int IsResult { get; set; }
        /// <summary>
        /// Unmatched names drop the filter.
        /// </summary>
        public string FilterType { get; set; }
        public string FilterValue { get; set; }
    }
}
