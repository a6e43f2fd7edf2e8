/*
 * Entity names used across the integration contract, such as ScriptName, which
 * UpdateScriptIntegrationCommand passes to its EntityInformation attribute. Since these are const,
 * their values are compiled into every caller, so changing one needs those callers rebuilt.
 */
namespace SollaRix.Server.Domain.Integrations.Contract
{
    public static class IntegrationConstants
    {
        public const string ExperimentName = "Experiment";
        public const string GroupName = "Group";
        public const string ScriptName = "Script";
        public const string MeasurementName = "Measurement";
        public const string TestCellName = "TestCell";
        public const string ControllerName = "Controller";
        public const string ExportName = "Export";
        public const string BackgroundJobName = "BackgroundJob";
        public const string TemperatureControllerName = "TemperatureController";
        public const string TemperatureControllerScriptName = "TemperatureControllerScript";
    }
}
