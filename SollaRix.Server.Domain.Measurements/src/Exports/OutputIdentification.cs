/*
 * Pairs a script execution Guid with a file name, and record struct equality compares both.
 */
using System;

namespace SollaRix.Server.Domain.Measurements.Exports;

public record struct OutputIdentification(Guid ScriptExecutionId, string FileName);
