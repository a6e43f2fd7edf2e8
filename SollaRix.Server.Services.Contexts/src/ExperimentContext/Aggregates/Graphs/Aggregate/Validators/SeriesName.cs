/*
 * Reusable rule for IName commands used as series names: 1 to 50 characters.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators
{
    public class SeriesName<T> : ValidatorBase<T> where T : IName
    {
        public SeriesName()
        {
            RuleFor(o => o.Name)
                .Length(1, 50)
                .BuildWithError(IsNullOrEmptyErrorCodeMap());
        }
    }
}
