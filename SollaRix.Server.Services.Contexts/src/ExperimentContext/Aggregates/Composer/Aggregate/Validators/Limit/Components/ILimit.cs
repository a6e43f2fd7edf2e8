/*
 * Joins a limit id and a step id with a field, operator, value and prefix, plus SwitchNext,
 * NextStepId and Loops. Value is a double while step values are decimal, so moving a number
 * between them needs a conversion.
 */
using CompareEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.CompareEnum;
using SiPrefixEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.SiPrefixEnum;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;

public interface ILimit : ILimitId, IComposerStepId
{
    Guid FieldId { get; set; }
    CompareEnum? Operator { get; set; }
    double Value { get; set; }
    bool SwitchNext { get; set; }
    Guid NextStepId { get; set; }
    SiPrefixEnum? SiPrefix { get; set; }
    int Loops { get; set; }
}
