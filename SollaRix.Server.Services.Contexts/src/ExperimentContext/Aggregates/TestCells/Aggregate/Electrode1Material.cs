/*
 * Holds a material's identifier and name as a settable record that satisfies ICellsMaterial.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate
{
    public class Electrode1Material : ICellsMaterial
    {
        public Guid MaterialId { get; set; }
        /// <summary>
        /// Starts as null despite its non-nullable type, so callers must assign it.
        /// </summary>
        public string Name { get; set; } = null!;
    }
}
