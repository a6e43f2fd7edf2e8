/*
 * Validates an electrolyte volume change by reusing the shared cell-group-id rules and adding
 * three checks on ElectrolyteVolume. The value must be present and strictly positive. Values above
 * 0.15 are reported through BuildWithWarning instead of BuildWithError, unlike the first two
 * checks.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.CellsComposition;

public class ElectrolyteVolumeValidator : CommandValidator<ChangeCellsCompositionElectrolyteVolume>
{
    public ElectrolyteVolumeValidator()
    {
        Include(new CellGroupId<ChangeCellsCompositionElectrolyteVolume>());

        // Each check is a separate RuleFor, so one bad value can yield more than one message.
        RuleFor(item => item.ElectrolyteVolume)
            .NotNull()
            .BuildWithError();
        
        // A volume of 0 fails here, while 0.001 passes.
        RuleFor(item => item.ElectrolyteVolume)
            .GreaterThan(0)
            .BuildWithError();
        
        // The bound is inclusive: 0.15 passes and 0.16 gets this message.
        RuleFor(item => item.ElectrolyteVolume)
            .LessThanOrEqualTo(0.15M)
            .WithMessage(_ => "Value above 0.15 ml is out of specification.")
            .BuildWithWarning();
    }
}
