/*
 * Carries everything needed to create one stream export. StreamExportAggregate copies these fields
 * into a log or measurement creation event chosen by IsLog, builds the destination from
 * DestinationTemplate, and adds a start request when Autostart is set.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Commands
{
    /// <summary>
    /// Of these commands, only this one passes true to BelongsToAggregate, matching that it is
    /// handled by the aggregate's creating constructor rather than a registered processor.
    /// </summary>
    [BelongsToAggregate(typeof(StreamExportAggregate), true)]
    public class CreateStreamExport : CommandBase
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
        /// <summary>
        /// Must not be null. Segments that exactly match placeholders such as [CellTag] are
        /// replaced with the matching values above.
        /// </summary>
        public Uri DestinationTemplate{ get; set; }
        public bool IsLog { get; set; }
        public bool Autostart { get; set; }
        public ExportSerialisationEnum ExportSerialisation { get; set; }
    }
}
