/*
 * Lists materials a page at a time, fetching each page through MaterialBLL with the query ListPage
 * builds.
 */
using Commons.Model;
using Commons.Query;

namespace RegistrationSystem.Admin.Shop
{
    public class MaterialList : ListPage<MaterialDto>
    {
        protected override PagingDataSet<MaterialDto> GetPageView(CollegeBaseQuery query)
        {
            return new Commons.BLL.MaterialBLL().GetPageView(query);
        }
    }
}
