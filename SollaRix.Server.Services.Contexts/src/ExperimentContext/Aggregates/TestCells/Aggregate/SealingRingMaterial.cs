/*
 * Keeps one material's identifier and name as mutable state implementing ICellsMaterial.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate
{
    public class SealingRingMaterial : ICellsMaterial
    {
        public Guid MaterialId { get; set; }
        /// <summary>
        /// Begins null; the null-forgiving initializer only suppresses the compiler's nullable
        /// warning.
        /// </summary>
        public string Name { get; set; } = null!;
    }
}
