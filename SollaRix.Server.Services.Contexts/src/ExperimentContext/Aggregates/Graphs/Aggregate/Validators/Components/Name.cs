/*
 * Reusable rule for IName commands: the name must be 3 to 50 characters, tighter than GraphName's
 * 80.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components
{
    public class Name<T> : ValidatorBase<T> where T : IName
    {
        public Name()
        {
            // With no not-null rule, a null name passes.
            RuleFor(p => p.Name)
                .Length(3, 50)
                .BuildWithError(MinMaxLengthErrorCodeMap(3, 50));

        }
    }
}
