using SollaRix.Server.Domain.Common.Contract.TestCells;

namespace SollaRix.Server.Domain.Experiments.Definition.Cross;

/// <summary>
/// What the experiments domain asks of the controllers: the channels the test cells sit on
/// (keyed by cell tag) and the storage the controllers have used.
/// </summary>
public interface IExperimentControllerCrossDomainService
{
    Task<IDictionary<string, ChannelReferenceDto>> LoadChannelsAsync(ExperimentTestCell[] testCells);

    Task<IDictionary<string, ChannelReferenceDto>> LoadChannelsAsync(ISet<string> testCellTags);

    /// <summary>
    /// A fraction: 0.5 is half full.
    /// </summary>
    Task<double> GetUsedStorageInPercentAsync(Guid controllerId);
}
