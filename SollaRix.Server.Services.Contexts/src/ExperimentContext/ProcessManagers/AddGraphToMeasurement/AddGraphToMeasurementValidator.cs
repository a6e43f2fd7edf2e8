/*
 * Validation rules for AddGraphToMeasurement: GraphId must not be left at its default value and
 * Name must not be null.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.AddGraphToMeasurement;

public class AddGraphToMeasurementValidator
    : CommandValidator<AddGraphToMeasurement>
{
    public AddGraphToMeasurementValidator()
    {
        RuleFor(item => item.GraphId)
            .NotNull()
            .BuildWithError();

        // Guid is a value type, so the NotNull rule above always passes; this rule is the one that
        // rejects an unset GraphId.
        RuleFor(item => item.GraphId)
            .NotEqual(default(System.Guid))
            .BuildWithError();

        RuleFor(item => item.Name)
            .NotNull()
            .BuildWithError();
    }
}
