/*
 * Reusable rule for IName commands: the name must be 3 to 80 characters, reported with those
 * bounds.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components
{
    public class GraphName<T> : ValidatorBase<T> where T : IName
    {
        public GraphName()
        {
            // "ab" fails and 80 characters passes. The library's length check passes null.
            RuleFor(p => p.Name)
                .Length(3, 80)
                .BuildWithError(MinMaxLengthErrorCodeMap(3, 80));
        }
    }
}
