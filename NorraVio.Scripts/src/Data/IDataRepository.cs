/*
 * Declares storage for script executions and their output: creating, starting, finishing and
 * cancelling executions, writing header and data lines per output file, reading them back in
 * pages, and deleting or trimming stored data. The header returned by AddHeader is the handle that
 * the header-based AddData, GetLastLineNumber and GetFileValues take.
 */
using NorraVio.Scripts.Work;
using NorraVio.Scripts.State;
using NorraVio.Persistance.Models;
using NorraVio.Core.Message;

namespace NorraVio.Scripts.Data;

public interface IDataRepository
{
    ScriptExecutionOutput AddHeader(ScriptWorkConfiguration configuration, string fileName,
        IList<Board.Messages.HeaderFieldType> fieldListType);

    void AddData(ICollection<ScriptExecutionOutputLineDto> lines);

    /// <summary>
    /// The caller supplies lineNumber as a long, the same type GetLastLineNumber returns for a
    /// header; each value is keyed by a string.
    /// </summary>
    void AddData(ScriptExecutionOutput header, Dictionary<string, string> values, long lineNumber);

    Measurement GetFile(ScriptExecutionId scriptExecutionId, string fileName);
    void DeleteScriptWithData(ScriptExecutionId scriptExecutionId);
    void DeleteOutputWithData(ScriptExecutionId scriptExecutionId, string fileName);
    ScriptExecutionOutput[] GetAllHeader();
    long GetLastLineNumber(ScriptExecutionOutput header);
    ScriptExecution[] GetAllScripts();
    void FinishScript(ScriptExecutionId scriptExecutionId, DateTimeOffset endedOn, ScriptExecutionEndType scriptExecutionEndType);
    void CancelRunningScripts(DateTimeOffset now);
    void CreateScript(ScriptExecutionId scriptExecutionId, ScriptExecutionParameter parameter, DateTimeOffset startedOn);
    void StartScript(ScriptExecutionId scriptExecutionId, DateTimeOffset startedOn);
    /// <summary>
    /// Reads a page of a header's rows from an int start position and count, each row as a
    /// string-keyed dictionary.
    /// </summary>
    IEnumerable<Dictionary<string, string>> GetFileValues(ScriptExecutionOutput header, int fromPosition, int count);
    void FreeDiskSpace();
    /// <summary>
    /// Returns an int count; the Until variant limits deletion by a long line number, as used by
    /// AddData.
    /// </summary>
    int DeleteFewOutputData(ScriptExecutionId scriptExecutionId, string fileName);
    int DeleteFewOutputDataUntil(ScriptExecutionId scriptExecutionId, string fileName, long untilLineNumber);
}
