using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells
{
    /// <summary>
    /// Query to fetch reusable testCells.
    /// </summary>
    public class GetReusableTestCellsForCellGroupQuery : GetFilteredQuery
    {
        /// <summary>
        /// Current experiment.
        /// </summary>
        public Guid ExperimentId { get; set; }

        /// <summary>
        /// Current cellgroup.
        /// </summary>
        public Guid CellGroupId { get; set; }
    }
}
