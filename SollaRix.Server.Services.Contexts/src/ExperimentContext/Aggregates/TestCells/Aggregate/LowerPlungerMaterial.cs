/*
 * Stores an ICellsMaterial's identifier and name as plain settable properties without validation.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate
{
    public class LowerPlungerMaterial : ICellsMaterial
    {
        public Guid MaterialId { get; set; }
        /// <summary>
        /// Remains null until set, despite being declared as non-nullable string.
        /// </summary>
        public string Name { get; set; } = null!;
    }
}
