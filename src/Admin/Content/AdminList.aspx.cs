/*
 * Lists administrator accounts a page at a time, fetching each page through UserBLL with the query
 * ListPage builds.
 */
using Commons.Model;
using Commons.Query;

namespace RegistrationSystem.Admin.Content
{
    public class AdminList : ListPage<UserDto>
    {
        protected override PagingDataSet<UserDto> GetPageView(CollegeBaseQuery query)
        {
            return new Commons.BLL.UserBLL().GetPageView(query);
        }
    }
}
