/*
 * A response that records a measurement header for one experiment cell, file, channel and device,
 * with the header's time and message count kept as text and its list of HeaderFieldType entries.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.MeasurementHeaderDevice;

public class MeasurementHeaderWaiting : ResponseBase
{
    public MeasurementHeaderWaiting(Guid responseId, long versionNumber, Guid experimentCellId, string fileName, Guid channelId, Guid deviceId, string time, string msgCount, List<HeaderFieldType> headerFields) : base(responseId, versionNumber)
    {
        ExperimentCellId = experimentCellId;
        FileName = fileName;
        ChannelId = channelId;
        DeviceId = deviceId;
        Time = time;
        MsgCount = msgCount;
        // The list reference passed in is stored as given, so later changes the caller makes to
        // that list also show here.
        HeaderFields = headerFields;
    }

    public Guid ExperimentCellId { get; set; }

    public string FileName { get; set; }

    public Guid ChannelId { get; set; }

    public Guid DeviceId { get; set; }

    /// <summary>
    /// Time and MsgCount stay strings, and the constructor neither parses nor checks them.
    /// </summary>
    public string Time { get; set; }

    public string MsgCount { get; set; }

    public List<HeaderFieldType> HeaderFields { get; set; }

    /// <summary>
    /// The constructor does not set this or FieldListId, so they start as false and Guid.Empty
    /// until assigned.
    /// </summary>
    public bool FieldListApproved { get; set; }

    public Guid FieldListId { get; set; }
}
