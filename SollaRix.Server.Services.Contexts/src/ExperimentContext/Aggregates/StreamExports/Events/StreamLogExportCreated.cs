/*
 * Records the creation of a log stream export. Every field is copied from CreateStreamExport
 * except Destination, which is the URI resolved from DestinationTemplate by substituting
 * placeholder segments. Replaying this event only sets IsLogExport on the snapshot.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Events
{
    public class StreamLogExportCreated : EventBase
    {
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
        public Uri DestinationTemplate{ get; set; }
        /// <summary>
        /// Destination is resolved once, at creation, and its hydrator does not rebuild it, so
        /// later replays keep the stored URI even if command values would now resolve differently.
        /// </summary>
        public Uri Destination { get; set; }
        public ExportSerialisationEnum ExportSerialisation { get; set; }
    }
}
