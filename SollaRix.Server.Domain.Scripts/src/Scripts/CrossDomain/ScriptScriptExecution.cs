/*
 * Holds one script execution's id with the ids and names of its experiment, cell group, script and
 * test cell, plus a finished flag.
 */
namespace SollaRix.Server.Domain.Scripts.Scripts.CrossDomain;

public record struct ScriptScriptExecution(
    Guid ScriptExecutionId,
    Guid ExperimentId, 
    string ExperimentInitialName,
    Guid ExperimentCellGroupId, 
    string ExperimentCellGroupInitialName, 
    Guid ScriptId, 
    string ScriptName, 
    Guid TestCellId, 
    string TestCellTag,
    bool IsFinishedInAnyWay);
