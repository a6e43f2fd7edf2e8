/*
 * Describes where one export goes. It names the experiment, device, channel, cell, cell group and
 * composer by id and name, plus a file name and a URI template for the destination.
 */
namespace SollaRix.Server.Contract.Extensions
{
    public interface IExportDestination
    {
        Guid ExperimentId { get; set; }
        string ExperimentName { get; set; }
        Guid DeviceId { get; set; }
        Guid ChannelId { get; set; }
        string CellTag { get; set; }
        Guid CellGroupId { get; set; }
        string CellGroupName { get; set; }
        Guid ExperimentCellId { get; set; }
        string ComposerName { get; set; }
        Guid ComposerId { get; set; }
        string FileName { get; set; }
        Uri DestinationTemplate { get; set; }
    }
}
