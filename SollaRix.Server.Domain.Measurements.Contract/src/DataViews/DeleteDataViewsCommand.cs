/*
 * Command listing the IDs of the data views to delete, tagged with the entity name DataView.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;

[EntityInformation(Name = "DataView")]
public class DeleteDataViewsCommand : BaseCommand
{
    public required Guid[] DataViewIds { get; init; }
}
