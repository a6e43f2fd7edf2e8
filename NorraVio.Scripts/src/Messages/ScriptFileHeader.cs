/*
 * Message giving a script file's header field types, taking its execution id from the
 * configuration.
 */
using NorraVio.Board.Messages;
using NorraVio.Core.Message;
using NorraVio.Scripts.Work;

namespace NorraVio.Scripts.Messages;

public record ScriptFileHeader(
    ScriptWorkConfiguration Configuration,
    string FileName,
    IList<HeaderFieldType> FieldListType) : IScriptExecutionSpecificMessage
{
    public ScriptExecutionId ScriptExecutionId => Configuration.ScriptExecutionId;
}
