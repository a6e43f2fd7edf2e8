using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AssignableCells;

/// <summary>
///     Query result containing assignable cell information.
/// </summary>
public class AssignableCell : ResponseBase
{
    /// <summary>
    ///     Query result containing assignable cell information.
    /// </summary>
    public AssignableCell(Guid responseId, long versionNumber, Guid deviceId, string deviceName, Guid channelId,
        string channelName, decimal nominalTemperature, bool controlTemperature, decimal cellGroupTemperature,
        string cellTag, bool hasPatButton, bool autoAssigned, bool isAssignable) : base(responseId, versionNumber)
    {
        // ExperimentCellId, ExperimentId, CellGroupId and IsStarted are not constructor
        // parameters. They stay at Guid.Empty and false until set after construction, so a freshly
        // built instance does not identify its cell.
        DeviceId = deviceId;
        DeviceName = deviceName;
        ChannelId = channelId;
        ChannelName = channelName;
        // NominalTemperature and CellGroupTemperature are stored separately and are not compared
        // here. Any check that the device matches the group temperature has to happen elsewhere.
        NominalTemperature = nominalTemperature;
        ControlTemperature = controlTemperature;
        CellGroupTemperature = cellGroupTemperature;
        CellTag = cellTag;
        // HasPatButton, AutoAssigned and IsAssignable are independent flags. The constructor does
        // not enforce any combination of them, so, for example, an auto-assigned cell can still
        // carry IsAssignable false.
        HasPatButton = hasPatButton;
        AutoAssigned = autoAssigned;
        IsAssignable = isAssignable;
    }

    /// <summary>
    ///     Device ID.
    /// </summary>
    public Guid DeviceId { get; set; }

    /// <summary>
    ///     Device name.
    /// </summary>
    public string DeviceName { get; set; }

    /// <summary>
    ///     Device channel ID.
    /// </summary>
    public Guid ChannelId { get; set; }

    /// <summary>
    ///     Device channel name.
    /// </summary>
    public string ChannelName { get; set; }

    /// <summary>
    ///     Device temperature.
    /// </summary>
    public decimal NominalTemperature { get; set; }

    /// <summary>
    ///     Device control temperature.
    /// </summary>
    public bool ControlTemperature { get; set; }

    /// <summary>
    ///     Cell group temperature.
    /// </summary>
    public decimal CellGroupTemperature { get; set; }

    /// <summary>
    ///     Experiment cell ID.
    /// </summary>
    public Guid ExperimentCellId { get; set; }

    /// <summary>
    ///     Cell tag.
    /// </summary>
    public string CellTag { get; set; }

    /// <summary>
    ///     Experiment ID.
    /// </summary>
    public Guid ExperimentId { get; set; }

    /// <summary>
    ///     Cell group ID.
    /// </summary>
    public Guid CellGroupId { get; set; }

    /// <summary>
    ///     Check if cell have started measurements.
    /// </summary>
    public bool IsStarted { get; set; }

    /// <summary>
    ///     Check if the device has pat button.
    /// </summary>
    public bool HasPatButton { get; set; }

    /// <summary>
    ///     Check if cell is auto assigned.
    /// </summary>
    public bool AutoAssigned { get; set; }

    /// <summary>
    ///     Check if cell is assignable.
    /// </summary>
    public bool IsAssignable { get; set; }

}

/// <summary>
///     Projection for device temperature.
/// </summary>
public class DeviceTemperature : ResponseBase
{
    /// <summary>
    ///     Projection for device temperature.
    /// </summary>
    public DeviceTemperature(Guid responseId, long versionNumber, decimal nominalTemperature,
        bool controlTemperature) : base(responseId, versionNumber)
    {
        // This class holds the same two temperature fields as AssignableCell, so a change to one
        // shape of this data usually needs the same change in the other.
        NominalTemperature = nominalTemperature;
        ControlTemperature = controlTemperature;
    }

    /// <summary>
    ///     Device temperature.
    /// </summary>
    public decimal NominalTemperature { get; set; }

    /// <summary>
    ///     Device control temperature.
    /// </summary>
    public bool ControlTemperature { get; set; }
}

/// <summary>
///     Query to retrieve all assignable cells.
/// </summary>
public class GetAssignableCellsQuery : GetFilteredQuery
{
    /// <summary>
    ///     Aggregate ID.
    /// </summary>
    public Guid AggregateId { get; set; }

    /// <summary>
    ///     Cell group ID.
    /// </summary>
    public Guid CellGroupId { get; set; }
}
