/*
 * Exposes a settable material identifier and name through the ICellsMaterial contract.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate
{
    public class InsulationSleeveMaterial : ICellsMaterial
    {
        public Guid MaterialId { get; set; }
        /// <summary>
        /// Starts as null; the null-forgiving initializer hides this from nullable analysis.
        /// </summary>
        public string Name { get; set; } = null!;
    }
}
