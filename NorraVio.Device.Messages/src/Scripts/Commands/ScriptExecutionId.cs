namespace NorraVio.Device.Messages.Scripts.Commands;

/// <summary>
/// One attempt of a script execution on a controller: a restarted execution keeps its Id and gets
/// a higher Attempt.
/// </summary>
public record struct ScriptExecutionId(Guid Id, int Attempt);
