/*
 * Requires the Name of any IName command to be 3 to 50 characters long, tagged through
 * BuildWithError with ExperimentComposer_4.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColums.Aggregate.Validators.Components;

public class Name<T> : ValidatorBase<T> where T : IName
{
    public Name()
    {
        RuleFor(item => item.Name).Length(3, 50).BuildWithError("ExperimentComposer_4");
    }
}
