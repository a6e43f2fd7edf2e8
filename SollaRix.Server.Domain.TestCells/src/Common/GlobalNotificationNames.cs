namespace SollaRix.Server.Domain.TestCells.Common;

/// <summary>
/// Entity names the test cell handlers notify changes and connected entities under.
/// </summary>
public static class GlobalNotificationNames
{
    public const string TestCell = "TestCell";

    public const string Experiment = "Experiment";

    public const string ScriptExecution = "ScriptExecution";

    public const string ChannelCellAssignment = "ChannelCellAssignment";
}
