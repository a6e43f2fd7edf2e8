/*
 * Query response that summarizes an experiment: its identity and description, cell group count,
 * state, execution version, percentage and recent channel errors.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Notification.SignalR;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments;

public class Experiment : ResponseBase
{
    public Experiment(
        Guid responseId,
        long versionNumber,
        string name,
        string refId,
        string description,
        DateTimeOffset created) : base(responseId, versionNumber)
    {
        Name = name;
        RefId = refId;
        Description = description;
        Created = created;
        // Every newly constructed Experiment starts in ExperimentState.InDefinition whatever the
        // arguments are, so callers must set State afterwards to show any other state.
        State = ExperimentState.InDefinition;
    }

    public string Name { get; set; }
    public string RefId { get; set; }

    public string Description { get; set; }

    public int NumberOfCellGroups { get; set; }

    public ExperimentState State { get; set; }

    /// <summary>
    /// Kept separately from the versionNumber that is passed to ResponseBase.
    /// </summary>
    public long VersionNumberExperimentExecution { get; set; }

    public decimal Percentage { get; set; }

    public DateTimeOffset Created { get; set; }

    /// <summary>
    /// Starts as an empty list, so callers can add entries without a null check.
    /// </summary>
    public List<LastChannelErrorVisible> LastChannelErrorVisibleList { get; set; } = new ();
}
