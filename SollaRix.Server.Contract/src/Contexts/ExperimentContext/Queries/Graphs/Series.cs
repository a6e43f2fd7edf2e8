namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Graphs;

/// <summary>
/// Model for a series in the graph.
/// </summary>
public class Series
{
    /// <summary>
    /// Ctor to ensure xAxis and yAxis got initialized.
    /// </summary>
    public Series()
    {
        // Both axes are created here so that IsComplete and Reset can use them without null
        // checks. If either axis is later set to null, both members throw NullReferenceException.
        XAxis = new Axis();
        YAxis = new Axis();
    }

    /// <summary>
    /// SeriesId of the series.
    /// </summary>
    public Guid SeriesId { get; set; }

    /// <summary>
    /// All data is set.
    /// </summary>
    public bool IsComplete
    {
        // A series is complete only when both axes have a FieldId and FieldListId is set. For
        // example, a series whose X axis has a field but whose Y axis does not is incomplete.
        get { return (XAxis.IsComplete && YAxis.IsComplete && (FieldListId != Guid.Empty)); }
    }

    /// <summary>
    /// Name of the series.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// X axis of the series.
    /// </summary>
    public Axis XAxis { get; set; }

    /// <summary>
    /// Y axis of the series.
    /// </summary>
    public Axis YAxis { get; set; }

    /// <summary>
    /// FieldListId of the series.
    /// </summary>
    public Guid FieldListId { get; set; }

    /// <summary>
    /// Resets the fieldListId, name and the units of the x and y axis.
    /// </summary>
    public void Reset()
    {
        // SeriesId and Name are kept. Only the axes and the field list are cleared, which makes
        // IsComplete false.
        XAxis.Reset();
        YAxis.Reset();
        FieldListId = Guid.Empty;
    }
}
