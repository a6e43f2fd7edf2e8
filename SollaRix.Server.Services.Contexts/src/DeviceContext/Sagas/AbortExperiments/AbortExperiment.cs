/*
 * A row of the abort saga's read model, linking one running experiment execution channel to its
 * device and channel.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.AbortExperiments;

public class AbortExperiment : ResponseBase
{
    public AbortExperiment(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }

    public Guid ChannelId { get; set; }
    public Guid DeviceId { get; set; }

    public Guid ExperimentCellId { get; set; }
}
