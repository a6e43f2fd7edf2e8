/*
 * Names one stream channel of an experiment and records whether it has started.
 */
namespace SollaRix.Server.Contract.Infrastructure.Streams;

public class ExperimentStreamChannelInfo
{
    public string StreamName { get; set; }
    public Guid StreamId { get; set; }
    public bool Started { get; set; }
}
