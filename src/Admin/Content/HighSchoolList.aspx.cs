/*
 * Lists high schools a page at a time, fetching each page through HighSchoolBLL with the query
 * ListPage builds.
 */
using Commons.Model;
using Commons.Query;

namespace RegistrationSystem.Admin.Content
{
    public class HighSchoolList : ListPage<HighSchoolDto>
    {
        protected override PagingDataSet<HighSchoolDto> GetPageView(CollegeBaseQuery query)
        {
            return new Commons.BLL.HighSchoolBLL().GetPageView(query);
        }
    }
}
