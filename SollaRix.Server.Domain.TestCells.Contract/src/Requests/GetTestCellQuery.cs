/*
 * Defines a subscribable single query that asks for one test cell by its id and is answered with a
 * test cell DTO.
 */
using System;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Domain.TestCells.Contract;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests
{
    [EntityInformation(Name="TestCell")]
    public record GetTestCellQuery : ISubscribableSingleQuery<TestCellDto>
    {
        //The test cell id for the requested test cell
        public Guid TestCellId {get; set;}

        /// <summary>
        /// Accepts every query context unconditionally.
        /// </summary>
        public bool IsInterestedIn(IQueryContext context) => true;
    }
}
