using System;

namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

/// <summary>
/// Readonly value record, so two infos are equal only when all fields match, including the
/// strings. PatSerialNo is the serial number of the tester the run is on.
/// </summary>
public readonly record struct ScriptExecutionInfo(
    Guid ExperimentId,
    string ExperimentName,
    Guid TestCellId,
    string TestCellTag,
    int Position,
    Guid ScriptExecutionId,
    string? PatSerialNo = null);
