/*
 * Command to create or update a charts template based on a data view, carrying a name, optional UI
 * settings and an optional id.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;

[EntityInformation(Name = "ScriptExecution")]
public class CreateOrUpdateChartsTemplateCommand : BaseCommand
{
    public required Guid BasedOnDataViewId { get; set; }
    public Guid? Id { get; set; }
    public required string Name { get; set; }
    public DataViewUiSettingsDto? UiSettings { get; set; }
}
