/*
 * Event data that attaches a measurement to a cell. It carries the same identifiers, field
 * details, file settings and mappings as MeasurementPrepared.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Experiments;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;

public class MeasurementToCellAdded : EventBase
{
    public string ExperimentName { get; set; }
    public Guid DeviceId { get; set; }
    public Guid ChannelId { get; set; }
    public string CellTag { get; set; }
    public Guid CellGroupId { get; set; }
    public string CellGroupName { get; set; }

    public Guid ExperimentExecutionId { get; set; }
    public string ComposerName { get; set; }
    public Guid ComposerId { get; set; }
    public Guid ScriptId { get; set; }
    public Guid MeasurementId { get; set; }
    public Guid FieldListId { get; set; }
    /// <summary>
    /// It starts empty, so a new instance never holds a null list unless a caller assigns one.
    /// </summary>
    public List<FieldDetails> FieldDetailsList { get; set; } = new();
    public string FileName { get; set; }
    public bool IsLogfile { get; set; }
    public bool HardwareReductionEnabled { get; set; }
    /// <summary>
    /// The structure is the same as in MeasurementPrepared: a Guid key, and inside it a mapping
    /// from string to Int32, which starts empty.
    /// </summary>
    public Dictionary<Guid, Dictionary<string, Int32>> StringIntegerMapping { get; set; } = new();
}
