/*
 * A command that names a data view and carries chart update settings for it.
 */
using SollaRix.Server.Commands.Contract;
using System;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;

[EntityInformation(Name = "DataView")]
public class CreateOrUpdateDataViewChartCommand : BaseCommand
{
    public required Guid DataViewId { get; set; }
    /// <summary>
    /// This is init-only, so the chart array can be set only while the command is being built.
    /// </summary>
    public required UpdateChartSettingsDto[] Charts { get; init; }
    public Guid? AddAfterChartId { get; set; }
}
