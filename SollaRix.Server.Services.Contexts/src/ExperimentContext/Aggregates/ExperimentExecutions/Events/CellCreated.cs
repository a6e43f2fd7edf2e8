/*
 * Records one created cell inside the creation event, mirroring the create request's cell fields,
 * with its scripts as ScriptCreated entries.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;

public class CellCreated
{
    public Guid ExperimentCellId { get; set; }

    public Guid DeviceId { get; set; }

    public Guid ChannelId { get; set; }

    public string ChannelName { get; set; }

    public string DeviceName { get; set; }

    public string CellTag { get; set; }

    public decimal Electrode1Weight { get; set; }

    public decimal Electrode2Weight { get; set; }

    public IList<ScriptCreated> Scripts { get; set; }
}
