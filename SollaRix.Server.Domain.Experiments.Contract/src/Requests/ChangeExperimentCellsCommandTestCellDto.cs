/*
 * Describes one test cell inside a request to change an experiment's cells: which cell, its new
 * composition, and whether to create a new cell build for it.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests
{
    /// <summary>
    /// Composition is initialized with null!, so callers must always set it; this type does not
    /// check it.
    /// </summary>
    public record ChangeExperimentCellsCommandTestCellDto
    {
        /// <summary>
        /// TestCell Id
        /// </summary>
        public Guid TestCellId { get; set; }

        /// <summary>
        /// Composition
        /// </summary>
        public TestCellCompositionDto Composition { get; set; } = null!;

        /// <summary>
        /// CreateNewCellBuildForComposition
        /// </summary>
        public bool CreateNewCellBuildForComposition { get; set; }

    }
}
