/*
 * Holds the metadata of one measurement stream. It records which experiment, cell, composer,
 * script, device, channel and cell group the stream belongs to, the source file name, whether that
 * file is a log file, and per-field names, units, ids and value types.
 */
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Streams.Measurements.MeasurementHeader;

public class MeasurementHeader : StreamBase
{
    public Guid ExperimentId { get; set; }

    public string ExperimentName { get; set; }

    public Guid ExperimentCellId { get; set; }

    public string CellTag { get; set; }
        
    public Guid ComposerId { get; set; }
    public string ComposerName { get; set; }

    public Guid ScriptId { get; set; }

    public Guid DeviceId { get; set; }

    public Guid ChannelId { get; set; }

    public Guid FieldListId { get; set; }
    public Guid CellGroupId { get; set; }

        
    public string CellGroupName { get; set; }

    public string FileName { get; set; }

    public bool IsLogFile { get; set; }

    /// <summary>
    /// Nothing in this class keeps these four lists the same length, so any per-field alignment
    /// between them has to be kept by whoever fills them.
    /// </summary>
    public IList<string> FieldNames { get; set; }
    public IList<string> UnitNames { get; set; }
    public IList<Guid> FieldIds { get; set; }
    public IList<MeasurementValueType> ValueTypes { get; set; }

    public Dictionary<Guid, Dictionary<string, int>> StringIntegerMapping { get; set; }
}
