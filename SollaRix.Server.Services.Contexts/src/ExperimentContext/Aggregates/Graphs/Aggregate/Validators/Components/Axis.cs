/*
 * Reusable rule for any command exposing IAxis: Axis must not be null, reported with the shared
 * not-null error code map.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components
{
    public class Axis<T> : ValidatorBase<T> where T : IAxis
    {
        public Axis()
        {
            RuleFor(p => p.Axis)
                .NotNull()
                .BuildWithError(NotNullErrorCodeMap());
        }
    }
}
