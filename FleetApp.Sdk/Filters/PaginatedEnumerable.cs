/*
 * A List<T> that also carries TotalCount, meant for the size of the whole result rather than the
 * items held. TotalCount is never checked against Count, and the parameterless constructor leaves
 * it at 0.
 */
using FleetApp.Sdk.Interfaces;
using System.Collections.Generic;

namespace FleetApp.Sdk.Filters
{
    public class PaginatedEnumerable<T> : List<T>, IPaginatedEnumerable<T>
    {
        public PaginatedEnumerable(IEnumerable<T> collection, int totalCount)
            : base(collection)
        {
            TotalCount = totalCount;
        }

        public PaginatedEnumerable(int totalCount)
        {
            TotalCount = totalCount;
        }

        public PaginatedEnumerable()
        {

        }

        public int TotalCount { get; set; }
    }
}
