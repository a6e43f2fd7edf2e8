using System;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests
{
    [EntityInformation(Name = "UpperPlunger")]
    public record GetUpperPlungerQuery : ISubscribableSingleQuery<UpperPlungerDto>
    {
        //The Upper plunger id for the requested Upper plunger
        public Guid UpperPlungerId {get; init;}
        /// <summary>
        /// Accepts every query context. UpperPlungerId is init-only and cannot change after
        /// creation.
        /// </summary>
        public bool IsInterestedIn(IQueryContext context) => true;
    }
}
