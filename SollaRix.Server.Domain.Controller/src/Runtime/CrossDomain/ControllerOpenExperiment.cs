/*
 * Record describing an open experiment and its cell group for one test cell, compared by value
 * rather than by reference.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;
using System;

namespace SollaRix.Server.Domain.Controller.Runtime.CrossDomain;

public record ControllerOpenExperiment
{
    /// <summary>
    /// All five properties are required, so each must be set in the object initializer, though
    /// setters still allow later changes.
    /// </summary>
    public required Guid TestCellId { get; set; }
    public required Guid ExperimentId { get; set; }
    public required string ExperimentName { get; set; }
    public required Guid CellGroupId { get; set; }
    public required string CellGroupName { get; set; }
}
