using System;

namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

/// <summary>
/// Readonly value record, so two infos are equal only when all six fields match, including both
/// strings.
/// </summary>
public readonly record struct ScriptExecutionInfo(
    Guid ExperimentId,
    string ExperimentName,
    Guid TestCellId,
    string TestCellTag,
    int Position,
    Guid ScriptExecutionId);
