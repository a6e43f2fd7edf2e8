/*
 * Maps an execution's notification state to a Bootstrap text color class: red for errors, amber
 * for warnings. Any other case returns an empty string, which leaves the default text color.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Measurements.Contract;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Status
{
    public static class ScriptExecutionViewExtensions
    {
        public static string GetCssClassTextColorForNotification(this ExecutionNotificationSeverityDto execution)
        {
            // Severities other than Error and Warning get no color class.
            if (execution == ExecutionNotificationSeverityDto.Error)
            {
                return "text-danger";
            }
            if (execution == ExecutionNotificationSeverityDto.Warning)
            {
                return "text-warning";
            }
            return "";
        }

        public static string GetCssClassTextColorForNotification(this ScriptExecutionDto execution)
        {
            // Errors are checked first, so an execution with both unconfirmed errors and
            // unconfirmed warnings is shown in red. Confirmed problems add no color.
            if (execution.HasNotConfirmedErrors)
            {
                return "text-danger";
            }
            if (execution.HasNotConfirmedWarnings)
            {
                return "text-warning";
            }
            return "";
        }
    }
}
