/*
 * Describes one destination for an experiment export. It carries the ids and names of the
 * experiment, device, channel, cell, cell group and composer, plus a file name and a destination
 * template URI. MessagePack serializes it by integer keys.
 */
using SollaRix.Server.Contract.Extensions;
using MessagePack;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentExports
{
    [MessagePackObject()]
    public record ExperimentExportDestination : IExportDestination
    {
        /// <summary>
        /// MessagePack matches members by these key numbers, not by name, so renumbering or reusing
        /// a key breaks data written with the old layout.
        /// </summary>
        [Key(0)]
        public string ExperimentName { get; set; } = string.Empty;

        [Key(1)]
        public Guid ExperimentId { get; set; } = Guid.Empty;

        [Key(2)]
        public Guid DeviceId { get; set; } = Guid.Empty;

        [Key(3)]
        public Guid ChannelId { get; set; } = Guid.Empty;

        [Key(4)]
        public string CellTag { get; set; } = string.Empty;

        [Key(5)]
        public Guid CellGroupId { get; set; } = Guid.Empty;

        [Key(6)]
        public string CellGroupName { get; set; } = string.Empty;

        [Key(7)]
        public Guid ExperimentCellId { get; set; } = Guid.Empty;

        [Key(8)]
        public string ComposerName { get; set; } = string.Empty;

        [Key(9)]
        public Guid ComposerId { get; set; } = Guid.Empty;

        [Key(10)]
        public string FileName { get; set; } = string.Empty;

        /// <summary>
        /// Holds null until assigned, even though the type is not nullable.
        /// </summary>
        [Key(11)]
        public Uri DestinationTemplate { get; set; } = default!;
    }
}
