using System.Collections.Generic;

namespace FleetApp.Sdk.Interfaces
{
    /// <summary>
    /// The typed form of Filters.IPaginatedEnumerable.
    /// </summary>
    public interface IPaginatedEnumerable<T> : IEnumerable<T>, Filters.IPaginatedEnumerable
    {
    }
}
