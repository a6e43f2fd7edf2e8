/*
 * Validates commands that set an electrode's matchcode and description. The description must be
 * non-empty and at most 500 characters, the matchcode non-empty and at most 30 characters, and no
 * other electrode in the read model may already use the same matchcode.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrodes;

using Electrode = SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrodes.Electrode;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Aggreagte.Validators;

public class ElectrodeValidator<T> : Contract.Infrastructure.Commands.ValidatorBase<T> where T : IChangeMatchcodeAndDescription
{
    public ElectrodeValidator(IReadModelReader<Electrode> electrodeReader)
    {
        RuleFor(item => item.Description).MaximumLength(500);
        RuleFor(item => item.Description).NotNull();
        RuleFor(item => item.Description).NotEmpty();

        RuleFor(item => item.Matchcode).MaximumLength(30);
        RuleFor(item => item.Matchcode).MaximumLength(30).NotEmpty();
        RuleFor(item => item.Matchcode).NotNull();

        // A uniqueness failure is reported under the name Matchcode rather than the whole item.
        RuleFor(item => item).Must(item =>
        {
            // Excluding the command's own aggregate lets an electrode keep its current matchcode.
            // The comparison is exact string equality, and SingleOrDefault throws if two other
            // electrodes already share the matchcode.
            var matching = electrodeReader.Get().SingleOrDefault(model => model.ResponseId != item.AggregateId && model.Matchcode == item.Matchcode);
            return matching == null;
        }).WithName(nameof(Electrode.Matchcode));
    }
}
