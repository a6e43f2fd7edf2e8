/*
 * Event that carries changed grid settings. Unlike the command's Settings, this property is
 * initialized to a new instance, so it starts out non-null.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentCellGrid.Events;

public class ExperimentCellGridSettingsChanged : EventBase
{
    public ExperimentCellGridSettings Settings { get; set; }=new();
}
