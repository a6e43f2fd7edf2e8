/*
 * Holds one test cell offered to a cell group as plain settable data: the test cell id, the owning
 * group id, whether it can be reused, and a hash string.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate
{
    public class AvailableTestCellEntity
    {
        public Guid   TestCellId { get; set; }
        public Guid   CellGroupId  { get; set; }
        public bool   IsReusable   { get; set; }
        public string Hash         { get; set; }
    }
}
