/*
 * Command carrying the ids of the charts templates to delete in one request.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;

[EntityInformation(Name = "ChartsTemplates")]
public class DeleteChartsTemplatesCommand : BaseCommand
{
    public required Guid[] ChartsTemplateIds { get; init; }
}
