/*
 * Pairs a material identifier with a display name as a mutable ICellsMaterial implementation.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate
{
    public class ElectrolyteMaterial : ICellsMaterial
    {
        public Guid MaterialId { get; set; }
        /// <summary>
        /// Holds null after construction, so reading it before assignment yields null.
        /// </summary>
        public string Name { get; set; } = null!;
    }
}
