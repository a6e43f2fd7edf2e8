namespace NorraVio.Core.Message;

/// <summary>
/// Identifies one attempt of a script execution: the same execution restarted gets the same Id and
/// a higher Attempt.
/// </summary>
public record struct ScriptExecutionId(Guid Id, int Attempt)
{
    public override string ToString() => $"{Id}-{Attempt}";
}
