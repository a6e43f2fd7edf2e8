/*
 * Holds the state of one series being plotted. It records the graph and series it belongs to, the
 * field list and the X, Y, point-in-time and attribute fields it draws from, the axis names and
 * units, and flags showing progress.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution;

public class ProcessSeriesExecuting : ResponseBase
{
    public ProcessSeriesExecuting(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }

    public Guid ExperimentCellId { get; set; }
    public Guid GraphId { get; set; }
    public Guid SeriesId { get; set; }
    public string SeriesName { get; set; } = null!;

    public Guid FieldListId { get; set; }

    public Guid XFieldId { get; set; }
    public string XAxisName { get; set; } = null!;
    /// <summary>
    /// Axis units may be null, while axis names start as null! and need to be assigned before they
    /// are read.
    /// </summary>
    public string? XAxisUnit { get; set; }

    public Guid YFieldId { get; set; }
    public string YAxisName { get; set; } = null!;
    public string? YAxisUnit { get; set; }

    public PlotType PlotType { get; set; }

    public Guid PointInTimeFieldId { get; set; }

    public List<Guid> AttributeFieldIds { get; set; } = new();
    public Guid MeasurementId { get; set; }
    public Guid ExperimentId { get; set; }
    /// <summary>
    /// Both flags start false, and nothing in this class changes them.
    /// </summary>
    public bool IsProcessed { get; set; }
    public bool HardwareDataReductionEnabled { get; set; }

    public bool StreamingNotificationSent { get; set; }
}
