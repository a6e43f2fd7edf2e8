/*
 * Describes one cell for a create request, nested under a cell group: device and channel ids and
 * names, tag, two electrode weights and its scripts.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;

public class CreateCell
{
    public Guid ExperimentCellId { get; set; }

    public Guid DeviceId { get; set; }

    public Guid ChannelId { get; set; }

    public string ChannelName { get; set; }

    public string DeviceName { get; set; }

    public string CellTag { get; set; }

    public decimal Electrode1Weight { get; set; }

    public decimal Electrode2Weight { get; set; }

    public IList<CreateScript> Scripts { get; set; }
}
