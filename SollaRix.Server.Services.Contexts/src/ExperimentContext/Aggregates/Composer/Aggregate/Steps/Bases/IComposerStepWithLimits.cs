/*
 * Lets a step own limits and limit conditions. Limits has no setter, so edits go through the add,
 * change and remove methods, and removal needs only an id.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;

public interface IComposerStepWithLimits : IComposerStep
{
    IList<Limit> Limits { get; }

    bool GotLimitWithLoops { get; }
    bool ProgressPossible { get; }
    bool GotLimitWithSwitchNextOnly { get; }

    void AddLimit(Limit limit);
    void ChangeLimit(Limit limit);
    void RemoveLimit(Guid limitId);

    void AddLimitCondition(LimitCondition limitCondition);
    void ChangeLimitCondition(LimitCondition limitCondition);
    void RemoveLimitCondition(Guid limitConditionId);
    /// <summary>
    /// Supplies a Guid-to-index lookup that is injected from outside the step.
    /// </summary>
    void SetIndexResolver(Func<Guid, int> indexResolver);

    int NumberOfSteps { get; set; }

    bool AddProgress { get; set; }
}
