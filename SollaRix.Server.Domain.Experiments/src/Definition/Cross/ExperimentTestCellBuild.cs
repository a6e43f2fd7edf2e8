/*
 * Holds a test cell build number, an optional experiment id and name, a build state that starts at
 * None, and dynamic fields.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using System;

namespace SollaRix.Server.Domain.Experiments.Definition.Cross;

public record ExperimentTestCellBuild
{
    public int TestCellBuildNumber { get; init; }
    public Guid? ExperimentId { get; init; }
    public string? ExperimentName { get; set; } = null;
    public ExperimentCellBuildStateEnum State { get; set; } = ExperimentCellBuildStateEnum.None;
    /// <summary>
    /// Defaults to an empty array, so readers can iterate it without a null check.
    /// </summary>
    public IDynamicField[] Fields { get; set; } = [];
}
