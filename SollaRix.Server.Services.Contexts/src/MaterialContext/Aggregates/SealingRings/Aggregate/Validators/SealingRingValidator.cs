/*
 * FluentValidation rules for any command that changes a sealing ring's Matchcode and Description:
 * length and presence checks first, then a uniqueness check of Matchcode against the sealing-ring
 * read model. Each error code is Name plus a numeric suffix, so one input can be reported under
 * several codes.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.SealingRings;
using FluentValidation;

using System.Linq;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Aggregate.Validators
{
    /// <summary>
    /// Validate uniqueness constraint for sealing rings
    /// </summary>
    public class SealingRingValidator<T> : ValidatorBase<T> where T : IChangeMatchcodeAndDescription
    {
        // ctor
        public SealingRingValidator(IReadModelReader<SealingRing> sealingRingReader)
        {
            RuleFor(item => item.Description)
                .MaximumLength(500)
                .WithErrorCode(Name + "_1")
                .WithSeverity(Severity.Error);

            // Null and empty Description only raise warnings; a null value fails both this rule
            // and the NotEmpty rule below.
            RuleFor(item => item.Description)
                .NotNull()
                .WithErrorCode(Name + "_2")
                .WithSeverity(Severity.Warning);

            RuleFor(item => item.Description)
                .NotEmpty()
                .WithErrorCode(Name + "_3")
                .WithSeverity(Severity.Warning);

            RuleFor(item => item.Matchcode)
                .MaximumLength(30)
                .WithErrorCode(Name + "_4")
                .WithSeverity(Severity.Error);

            // A Matchcode of 31 characters fails both this rule and the one above, reported as _4
            // and _5.
            RuleFor(item => item.Matchcode)
                .NotEmpty()
                .MaximumLength(30)
                .WithErrorCode(Name + "_5")
                .WithSeverity(Severity.Error);

            RuleFor(item => item.Matchcode)
                .NotNull()
                .WithErrorCode(Name + "_6")
                .WithSeverity(Severity.Error);

            // Records whose ResponseId equals the command's AggregateId are skipped, so a ring
            // keeping its own Matchcode passes; if another ring already has "R-10", setting "R-10"
            // fails with _7. SingleOrDefault throws rather than returning false when more than one
            // other record matches.
            RuleFor(item => item)
                .Must(item =>
                {
                    /*
                     * Matchcode must be unique.
                     */
                    return sealingRingReader.Get().SingleOrDefault(model => model.ResponseId != item.AggregateId && model.Matchcode == item.Matchcode) == null;
                })
                .WithName(nameof(IChangeMatchcodeAndDescription.Matchcode))
                .WithErrorCode(Name + "_7")
                .WithSeverity(Severity.Error);
        }
    }
}
