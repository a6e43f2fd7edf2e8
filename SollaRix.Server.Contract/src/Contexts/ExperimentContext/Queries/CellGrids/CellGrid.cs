using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGrids;

/// <summary>
///     Cell grid object.
/// </summary>
public class CellGrid
{
    /// <summary>
    ///     Grid graphs.
    /// </summary>
    public List<CellGridGraphColumn> GridGraphColumns { get; set; } = new();

    /// <summary>
    ///     Experiment cell ID.
    /// </summary>
    public Guid ExperimentCellId { get; set; }

    /// <summary>
    /// Experiment ID.
    /// </summary>
    public Guid ExperimentId { get; set; }

    /// <summary>
    ///     Experiment name.
    /// </summary>
    public string ExperimentName { get; set; }

    /// <summary>
    /// Cell group ID.
    /// </summary>
    public Guid CellGroupId { get; set; }

    /// <summary>
    ///     Cell group name.
    /// </summary>
    public string CellGroupName { get; set; }

    /// <summary>
    ///     Cell tag.
    /// </summary>
    public string Tag { get; set; }

    /// <summary>
    ///     Device ID.
    /// </summary>
    public Guid DeviceId { get; set; }

    /// <summary>
    ///     Device name.
    /// </summary>
    public string DeviceName { get; set; }

    /// <summary>
    ///     Channel ID.
    /// </summary>
    public Guid ChannelId { get; set; }

    /// <summary>
    ///     Channel name.
    /// </summary>
    public string ChannelName { get; set; }

    /// <summary>
    /// Script ID.
    /// </summary>
    public Guid ScriptId { get; set; }

    /// <summary>
    ///     Measurement start information (to know when the cell is running), has any child layout started.
    /// </summary>
    public bool IsStarted { get; set; }

    /// <summary>
    ///     Measurement stop information (to know when the cell is stopped), cell is completely stopped when all layouts are
    ///     stopped.
    /// </summary>
    public bool IsStopped { get; set; }

    /// <summary>
    ///     Cell electrode 1 weight.
    /// </summary>
    public decimal Electrode1Weight { get; set; }

    /// <summary>
    ///     Cell electrode 2 weight.
    /// </summary>
    public decimal Electrode2Weight { get; set; }
}

/// <summary>
///     Grid graph object in the cell grid.
/// </summary>
public class CellGridGraph
{
    /// <summary>
    /// Gets or sets the graph identifier.
    /// </summary>
    /// <value>
    /// The grid graph identifier.
    /// </value>
    public Guid GridGraphId { get; set; }

    /// <summary>
    ///     Gets or sets the name of the graph.
    /// </summary>
    /// <value>
    ///     The name of the graph.
    /// </value>
    public string GraphName { get; set; }

    /// <summary>
    ///     Gets or sets the position in graph list.
    /// </summary>
    /// <value>
    ///     The position in graph list.
    /// </value>
    public int PositionInList { get; set; }

    /// <summary>
    ///     Gets or sets the version number.
    /// </summary>
    /// <value>
    ///     The version number.
    /// </value>
    public long VersionNumber { get; set; }

    /// <summary>
    ///     Graph layout settings.
    /// </summary>
    public GraphLayoutSettings LayoutSettings { get; set; } = new();

    /// <summary>
    ///     Gets or sets the grid series.
    /// </summary>
    /// <value>
    ///     The grid series.
    /// </value>
    public List<CellGridSeries> GridSeries { get; set; } = new();
}

/// <summary>
///     Provides the Graph Column information per Cell, displaying measurements and progress in graph format grouped by
///     column.
/// </summary>
/// <remarks>
///     It may be composite or single flavour, depending on the Composer used.
/// </remarks>
public class CellGridGraphColumn
{
    /// <summary>
    /// Gets or sets the composer ID.
    /// </summary>
    /// <value>
    /// The composer ID.
    /// </value>
    public Guid ComposerId { get; set; }

    /// <summary>
    /// Gets or sets the name of the composer.
    /// </summary>
    /// <value>
    /// The name of the composer.
    /// </value>
    /// <example>
    /// IV Composer, Progress Composer or Status Composer.
    /// </example>
    public string ComposerName { get; set; }

    /// <summary>
    /// Gets or sets the grid graph column ID.
    /// </summary>
    /// <value>
    /// The grid graph column ID.
    /// </value>
    public Guid GridGraphColumnId { get; set; }

    /// <summary>
    /// Gets or sets the name of the grid graph column.
    /// </summary>
    /// <value>
    /// The name of the grid graph column.
    /// </value>
    public string GridGraphColumnName { get; set; }

    /// <summary>
    /// Gets or sets the position in grid graph column list.
    /// </summary>
    /// <value>
    /// The position in grid graph column list.
    /// </value>
    public int PositionInList { get; set; }

    /// <summary>
    /// Gets or sets the version number.
    /// </summary>
    /// <value>
    /// The version number.
    /// </value>
    public long VersionNumber { get; set; }

    /// <summary>
    /// Gets or sets the percentage.
    /// </summary>
    /// <value>
    /// The percentage.
    /// </value>
    public decimal Percentage { get; set; }

    /// <summary>
    /// Gets or sets the log measurement ID.
    /// </summary>
    /// <value>
    /// The log measurement ID.
    /// </value>
    public Guid LogMeasurementId { get; set; }

    /// <summary>
    /// Determines whether the progress is possible and visible.
    /// </summary>
    public bool IsProgressPossible { get; set; }

    /// <summary>
    /// Script state for graph column.
    /// </summary>
    public SollaRix.Server.Contract.Infrastructure.Streams.LiveData.Data.ScriptState ScriptState { get; set; }

    /// <summary>
    /// Gets or sets the grid graphs.
    /// </summary>
    /// <value>
    /// The grid graphs.
    /// </value>
    public IList<CellGridGraph> GridGraphs { get; set; } = new List<CellGridGraph>();

    /// <summary>
    /// Collection of measurements started in Cell Grid.
    /// </summary>
    public Dictionary<Guid, StartedMeasurementInfo> StartedMeasurements { get; set; } = new();
}

/// <summary>
///     Represents plot series used in CellGrid and its derivative.
/// </summary>
public class CellGridSeries
{
    /// <summary>
    /// Gets or sets the grid series identifier.
    /// </summary>
    /// <value>
    /// The grid series identifier.
    /// </value>
    public Guid GridSeriesId { get; set; }

    /// <summary>
    /// Gets or sets the name of the grid series.
    /// </summary>
    /// <value>
    /// The name of the grid series.
    /// </value>
    public string GridSeriesName { get; set; }

    /// <summary>
    /// Gets or sets the x.
    /// </summary>
    /// <value>
    /// The x.
    /// </value>
    public CellGridSeriesAxis X { get; set; }

    /// <summary>
    /// Gets or sets the y.
    /// </summary>
    /// <value>
    /// The y.
    /// </value>
    public CellGridSeriesAxis Y { get; set; }

    /// <summary>
    /// Gets or sets the field list identifier.
    /// </summary>
    /// <value>
    /// The field list identifier.
    /// </value>
    public Guid FieldListId { get; set; }

    /// <summary>
    ///     Name from associated experiment field list aggregate.
    /// </summary>
    public string FieldListName { get; set; }

    /// <summary>
    /// Gets or sets the measurement identifier.
    /// </summary>
    /// <value>
    /// The measurement identifier.
    /// </value>
    public Guid MeasurementId { get; set; }

    /// <summary>
    /// Gets or sets the r.
    /// </summary>
    /// <value>
    /// The r.
    /// </value>
    public byte R { get; set; }

    /// <summary>
    /// Gets or sets the g.
    /// </summary>
    /// <value>
    /// The g.
    /// </value>
    public byte G { get; set; }

    /// <summary>
    /// Gets or sets the b.
    /// </summary>
    /// <value>
    /// The b.
    /// </value>
    public byte B { get; set; }

    /// <summary>
    /// Gets or sets the a.
    /// </summary>
    /// <value>
    /// The a.
    /// </value>
    public byte A { get; set; }

    /// <summary>
    /// Gets or sets the type of the plot.
    /// </summary>
    /// <value>
    /// The type of the plot.
    /// </value>
    public PlotType PlotType { get; set; }

    /// <summary>
    /// Attribute fields required for series.
    /// </summary>
    public IList<AttributeField> AttributeFields { get; set; } = new List<AttributeField>();
}

/// <summary>
///     Represents Axis used in <seealso cref="CellGridSeries" />.
/// </summary>
public class CellGridSeriesAxis
{
    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the unit.
    /// </summary>
    /// <value>
    /// The unit.
    /// </value>
    public string Unit { get; set; }

    /// <summary>
    /// Gets or sets the field identifier.
    /// </summary>
    /// <value>
    /// The field identifier.
    /// </value>
    public Guid FieldId { get; set; }

    /// <summary>
    ///     Mapping index.
    /// </summary>
    /// <example>
    ///     MappingIndex = int, MappingName=string.
    /// </example>
    public Dictionary<string, int> Mapping { get; set; }

    /// <summary>
    ///     Gets or sets the type of the field.
    /// </summary>
    /// <value>
    ///     The type of the field.
    /// </value>
    public FieldType FieldType { get; set; }
}

/// <summary>
/// Represents a graph column for started,stopped by user or aborted measurement.
/// Used by graph column to obtain correct live data from server.
/// </summary>
public class StartedMeasurementInfo
{
    /// <summary>
    /// Gets or sets the measurement identifier.
    /// </summary>
    /// <value>
    /// The measurement identifier.
    /// </value>
    public Guid MeasurementId { get; set; }

    /// <summary>
    /// Gets or sets the graph column identifier.
    /// </summary>
    /// <value>
    /// The graph column identifier.
    /// </value>
    public Guid GraphColumnId { get; set; }

    /// <summary>
    /// Gets or sets the field list identifier.
    /// </summary>
    /// <value>
    /// The field list identifier.
    /// </value>
    public Guid FieldListId { get; set; }
}
