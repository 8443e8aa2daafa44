using System.Collections;

namespace FleetApp.Sdk.Filters
{
    /// <summary>
    /// A generic interface that adds the concept of paging to IEnumerable.
    /// It's possible to get the total count (of all items, possibly more than the ones visible here) 
    /// if you need to create a pager control.
    /// </summary>
    public interface IPaginatedEnumerable : IEnumerable
    {
        /// <summary>
        /// Counts every item on the server, not only the items on this page.
        /// </summary>
        int TotalCount { get; set; }
    }
}
