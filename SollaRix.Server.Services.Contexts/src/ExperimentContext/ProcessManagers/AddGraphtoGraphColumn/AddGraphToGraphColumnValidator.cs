/*
 * Rules checked on AddGraphToGraphColumn before the manager runs: SourceGraphId and
 * DestinationGraphId must each be not null and not equal to Guid.Empty, and every rule is finished
 * with BuildWithError. The two ids are checked independently, so equal source and destination ids
 * pass.
 */
using System;
using FluentValidation;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.AddGraphtoGraphColumn;

public class AddGraphToGraphColumnValidator : CommandValidator<AddGraphToGraphColumn>
{
    public AddGraphToGraphColumnValidator()
    {
        RuleFor(item => item.SourceGraphId)
               .NotNull()
               .BuildWithError();

        RuleFor(item => item.SourceGraphId)
               .NotEqual(Guid.Empty)
               .BuildWithError();


        RuleFor(item => item.DestinationGraphId)
               .NotNull()
               .BuildWithError();

        RuleFor(item => item.DestinationGraphId)
               .NotEqual(Guid.Empty)
               .BuildWithError();
    }
}
