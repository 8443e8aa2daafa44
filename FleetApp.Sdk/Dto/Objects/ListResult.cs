/*
 * Abstract base for results that expose a list of positions, which subclasses store.
 */
using System.Collections.Generic;
using FleetApp.Sdk.Interfaces;

namespace FleetApp.Sdk.Dto.Objects
{
    public abstract class ListResult : BaseObject
    {
        protected ListResult()
        {
        }

        public abstract IList<PositionObject> Positions { get; set; }
    }
}
