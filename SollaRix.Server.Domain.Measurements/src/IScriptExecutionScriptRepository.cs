using SollaRix.Server.Domain.Measurements.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Measurements;

/// <summary>
/// The scripts of script executions, as they were when the execution was created.
/// </summary>
public interface IScriptExecutionScriptRepository : IDefaultRepository<ScriptExecutionScript>;

/// <summary>
/// The test cells of script executions, as they were when the execution was created.
/// </summary>
public interface IScriptExecutionTestCellRepository : IDefaultRepository<ScriptExecutionTestCell>;
