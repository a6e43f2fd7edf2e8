/*
 * Holds the state of one export run as a read model. It records which export definition,
 * experiment, device, channel, cell, composer, script, measurement and field list the run belongs
 * to, where its output goes and in which serialisation, and whether it has started or completed.
 * The base class supplies the response id and version number passed to the constructor, and the
 * type also serves as an IExportDestination.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Extensions;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamExportExecutions;

public class ExportExecution : ResponseBase, IExportDestination
{
    /// <summary>
    /// Sets every property from its arguments except IsComplete, StopMessage and
    /// AttachedToExperiment, which keep their defaults of false, null and false until something
    /// assigns them.
    /// </summary>
    public ExportExecution(Guid responseId, long versionNumber, Guid exportDefinitionId, string exportName, Guid experimentId, string experimentName, bool hardwareReductionEnabled, Guid deviceId, Guid channelId, string cellTag, Guid cellGroupId, string cellGroupName, Guid experimentCellId, string composerName, Guid composerId, Guid scriptId, Guid measurementId, Guid fieldListId, string fileName, Uri destinationTemplate, Uri destination, ExportSerialisationEnum exportSerialisation, bool isStarted, long startMeasurementVersionNumber, bool isLogfile)
        : base(responseId, versionNumber)
    {
        ExportDefinitionId = exportDefinitionId;
        ExportName = exportName;
        ExperimentId = experimentId;
        ExperimentName = experimentName;
        HardwareReductionEnabled = hardwareReductionEnabled;
        DeviceId = deviceId;
        ChannelId = channelId;
        CellTag = cellTag;
        CellGroupId = cellGroupId;
        CellGroupName = cellGroupName;
        ExperimentCellId = experimentCellId;
        ComposerName = composerName;
        ComposerId = composerId;
        ScriptId = scriptId;
        MeasurementId = measurementId;
        FieldListId = fieldListId;
        FileName = fileName;
        DestinationTemplate = destinationTemplate;
        Destination = destination;
        ExportSerialisation = exportSerialisation;
        IsStarted = isStarted;
        StartMeasurementVersionNumber = startMeasurementVersionNumber;
        IsLogfile = isLogfile;
    }

    public Guid ExportDefinitionId { get; set; }
    public string ExportName { get; set; }
    public Guid ExperimentId { get; set; }
    public string ExperimentName { get; set; }
    public bool HardwareReductionEnabled { get; set; }
    public Guid DeviceId { get; set; }
    public Guid ChannelId { get; set; }
    public string CellTag { get; set; }
    public Guid CellGroupId { get; set; }
    public string CellGroupName { get; set; }
    public Guid ExperimentCellId { get; set; }
    public string ComposerName { get; set; }
    public Guid ComposerId { get; set; }
    public Guid ScriptId { get; set; }
    public Guid MeasurementId { get; set; }
    public Guid FieldListId { get; set; }
    public string FileName { get; set; }
    public bool IsLogfile { get; set; }
    public Uri DestinationTemplate { get; set; }
    public Uri Destination { get; set; }
    public ExportSerialisationEnum ExportSerialisation { get; set; }
    /// <summary>
    /// IsStarted comes from the constructor, but IsComplete has no constructor argument, so a
    /// freshly built execution always reads as not complete.
    /// </summary>
    public bool IsStarted { get; set; }
    public bool IsComplete { get; set; }
    /// <summary>
    /// Taken unchanged from the constructor; like every property here it stays writable afterwards.
    /// </summary>
    public long StartMeasurementVersionNumber { get; set; }
    public string StopMessage { get; set; }
    public bool AttachedToExperiment { get; set; }
}
