/*
 * Paging and search settings: Take defaults to 10 and Skip to 0.
 */
namespace FleetApp.Sdk.Filters
{
    public abstract class BaseFilter
    {
        public int Skip { get; set; }

        public string Search { get; set; }

        public int Take { get; set; } = 10;
    }
}
