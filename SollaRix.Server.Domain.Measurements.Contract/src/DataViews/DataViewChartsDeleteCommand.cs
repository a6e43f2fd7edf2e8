/*
 * A command that names a data view and the ids of the charts in it.
 */
using System;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;


[EntityInformation(Name = "DataView")]
public class DataViewChartsDeleteCommand : BaseCommand
{
    public required Guid DataViewId { get; set; }
    public required Guid[] ChartIds { get; init; }
}
