/*
 * Validates commands exposing a matchcode and description against electrolyte rules: description
 * length and presence, matchcode presence and length, and matchcode uniqueness in the electrolyte
 * read model. A missing or empty description only raises a warning, while the other rules raise
 * errors.
 */
using System.Linq;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrolytes;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Aggreagte.Validators;

public class ElectrolyteValidator<T> : ValidatorBase<T>
    where T : IChangeMatchcodeAndDescription
{
    public ElectrolyteValidator(IReadModelReader<Electrolyte> electrolyteReader)
    {
        RuleFor(c => c.Description)
            .MaximumLength(500)
            .WithErrorCode(Name + "_1")
            .WithSeverity(Severity.Error);

        // A null description fails both this rule and the NotEmpty rule below, which gives two
        // warnings.
        RuleFor(c => c.Description)
            .NotNull()
            .WithErrorCode(Name + "_2")
            .WithSeverity(Severity.Warning);
        
        RuleFor(c => c.Description)
            .NotEmpty()
            .WithErrorCode(Name + "_3")
            .WithSeverity(Severity.Warning);

        RuleFor(c => c.Matchcode)
            .MaximumLength(30)
            .WithErrorCode(Name + "_4")
            .WithSeverity(Severity.Error);

        // A 31-character matchcode fails both this rule and the one above.
        RuleFor(c => c.Matchcode)
            .NotEmpty()
            .MaximumLength(30)
            .WithErrorCode(Name + "_5")
            .WithSeverity(Severity.Error);

        RuleFor(c => c.Matchcode)
            .NotNull()
            .WithErrorCode(Name + "_6")
            .WithSeverity(Severity.Error);

        // Looks for another read-model entry, one whose ResponseId differs from AggregateId, with
        // the same matchcode, and any match fails the rule; WithName reports the failure under
        // Matchcode.
        RuleFor(item => item)
            .Must(item => electrolyteReader.Get().SingleOrDefault(model =>
                model.ResponseId != item.AggregateId && model.Matchcode == item.Matchcode) == null)
            .WithName(nameof(Electrolyte.Matchcode))
            .WithErrorCode(Name + "_7")
            .WithSeverity(Severity.Error);
    }
}
