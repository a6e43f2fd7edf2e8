/*
 * Identifies a script by type, id and name only, without version or content.
 */
using SollaRix.Server.Domain.Common.Contract.Scripts;

namespace SollaRix.Server.Domain.Measurements.Models;

public record ScriptExecutionScriptReference(
    ScriptType ScriptType,
    Guid ScriptId,
    string ScriptName) { }
