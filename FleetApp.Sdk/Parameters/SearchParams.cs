/*
 * Free-text search term that MultiUserApi.GetDevice passes to the device search.
 */
namespace FleetApp.Sdk.Parameters
{
    public class SearchParams
    {
        public string Search { get; set; }
    }
}
