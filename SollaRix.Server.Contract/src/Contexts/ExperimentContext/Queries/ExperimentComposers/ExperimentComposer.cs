/*
 * Query response that describes a composer inside a cell group of an experiment, with its list
 * position, completion state and running state. The constructor passes responseId and
 * versionNumber to ResponseBase and copies every other argument into a property of the same
 * meaning.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentComposers;

public class ExperimentComposer : ResponseBase
{
    public ExperimentComposer(
        Guid responseId,
        long versionNumber,
        int positionInList,
        Guid experimentId,
        Guid cellGroupId,
        Guid composerId,
        string name,
        string description,
        bool isComposerComplete,
        long composerVersionNumber,
        bool isRunning,
        List<string> runningCellTags) : base(responseId, versionNumber)
    {
        Name = name;
        Description = description;
        PositionInList = positionInList;
        ExperimentId = experimentId;
        CellGroupId = cellGroupId;
        ComposerId = composerId;
        IsComposerComplete = isComposerComplete;
        // ComposerVersionNumber is kept apart from the versionNumber that goes to the base
        // response.
        ComposerVersionNumber = composerVersionNumber;
        IsRunning = isRunning;
        // The list reference is stored as given, so a null argument leaves RunningCellTags null.
        RunningCellTags = runningCellTags;
    }

    public string Name { get; set; }
    public string Description { get; set; }

    public int PositionInList { get; set; }

    public Guid ExperimentId { get; set; }

    public Guid CellGroupId { get; set; }

    public Guid ComposerId { get; set; }

    public long ComposerVersionNumber { get; set; }

    public bool IsRunning { get; set; }

    public bool IsComposerComplete { get; set; }

    public List<string> RunningCellTags { get; set; }
}
