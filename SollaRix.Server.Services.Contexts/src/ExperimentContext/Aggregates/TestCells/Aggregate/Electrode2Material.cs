/*
 * Carries a material's identifier and name behind ICellsMaterial, with both properties freely
 * settable.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate
{
    public class Electrode2Material : ICellsMaterial
    {
        public Guid MaterialId { get; set; }
        /// <summary>
        /// Stays null until assigned; the null-forgiving initializer only silences the compiler.
        /// </summary>
        public string Name { get; set; } = null!;
    }
}
