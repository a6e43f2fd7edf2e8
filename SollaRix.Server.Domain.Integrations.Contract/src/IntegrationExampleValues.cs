namespace SollaRix.Server.Domain.Integrations.Contract;

/// <summary>
/// Names used by the examples of the integration API documentation.
/// </summary>
public static class IntegrationExampleValues
{
    public const string ExperimentName = "Experiment 1";
    public const string GroupNameA = "Group A";
    public const string TargetScriptName = "Charge and discharge";
    public const string ScriptDescription = "Charges and discharges the cell at C/10.";
    public const string ControllerName = "PAT-Tester-1";
    public const string TestCellTag = "Cell-0001";
}
