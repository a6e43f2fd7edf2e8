/*
 * Event recording a generated script configuration string, a custom script body, whether progress
 * is possible, the script type and the experiment and cell group ids.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public class ScriptConfigurationCreated : EventBase, IExperimentId, ICellGroupId, IIsExperimentComposer
{
    public string ScriptConfiguration { get; set; }
    /// <summary>
    /// Same 16-bit element type as the Body of the composer script classes.
    /// </summary>
    public ushort[] CustomScriptBody { get; set; }
    public bool IsProgressPossible { get; set; }
    public bool IsExperimentComposer { get; set; }
    public Guid ExperimentId { get; set; }
    public Guid CellGroupId { get; set; }
    public ScriptTypeEnum ScriptType { get; set; }
}
