/*
 * Severity levels as the uppercase strings INFO, WARNING and ERROR.
 */
namespace NorraVio.Scripts.Work;

public static class SeverityConstants
{
    public const string Info = "INFO";
    public const string Warning = "WARNING";
    public const string Error = "ERROR";
}
