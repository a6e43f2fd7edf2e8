/*
 * Command to set the given UI settings as the default charts template for a data view; here the
 * settings are required.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;

[EntityInformation(Name = "ScriptExecution")]
public class SetAsDefaultChartsTemplateCommand : BaseCommand
{
    public required Guid BasedOnDataViewId { get; set; }
    public required DataViewUiSettingsDto UiSettings { get; set; }
}
