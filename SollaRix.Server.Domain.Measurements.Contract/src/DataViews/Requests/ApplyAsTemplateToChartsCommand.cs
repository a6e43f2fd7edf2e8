/*
 * Command pairing one data view id with an array of chart template ids; both must be set when the
 * command is built.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;

[EntityInformation(Name = "ScriptExecution")]
public class ApplyAsTemplateToChartsCommand : BaseCommand
{
    public required Guid DataViewId { get; init; }
    public required Guid[] ChartTemplateIds { get; init; }
}
