/*
 * Validates any command implementing IChangeMaterialType with FluentValidation. Name must be set
 * and at most 100 characters, ShortName must be set and at most 10, and neither may match another
 * material type in the read model. Every rule has error severity and a code built from the
 * inherited Name plus a suffix _1 to _8, so callers can tell the failures apart.
 */
using System.Linq;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.MaterialTypes;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Aggregate.Validators
{
    public class MaterialTypeValidator<T> : ValidatorBase<T> where T : IChangeMaterialType
    {
        public MaterialTypeValidator(IReadModelReader<MaterialType> readModel)
        {
            RuleFor(item => item.Name)
                .NotEmpty()
                .WithErrorCode(Name + "_1")
                .WithSeverity(Severity.Error);

            // A null Name also fails the NotEmpty rule above, so it yields both _1 and _2.
            RuleFor(item => item.Name)
               .NotNull()
               .WithErrorCode(Name + "_2")
               .WithSeverity(Severity.Error);

            // MaximumLength lets null pass, so only the two rules above catch a missing name.
            RuleFor(item => item.Name)
                .MaximumLength(100)
                .WithErrorCode(Name + "_3")
                .WithSeverity(Severity.Error);

            RuleFor(item => item.ShortName)
               .NotNull()
               .WithErrorCode(Name + "_4")
               .WithSeverity(Severity.Error);

            RuleFor(item => item.ShortName)
                .NotEmpty()
                .WithErrorCode(Name + "_5")
                .WithSeverity(Severity.Error);

            RuleFor(item => item.ShortName)
                .MaximumLength(10)
                .WithErrorCode(Name + "_6")
                .WithSeverity(Severity.Error);

            // Reads all material types and fails if one whose ResponseId differs from the
            // command's AggregateId has the same Name; skipping the command's own id lets a change
            // keep its current name. Two or more such matches make SingleOrDefault throw rather
            // than fail the rule.
            RuleFor(item => item)
                .Must(item =>
                    readModel.Get()
                        .SingleOrDefault(model => (model.ResponseId != item.AggregateId) && (model.Name == item.Name)) is null)
                .WithName(nameof(IChangeMaterialType.Name))
                .WithErrorCode(Name + "_7")
                .WithSeverity(Severity.Error);

            // Same uniqueness check for ShortName, with the failure reported under ShortName.
            RuleFor(item => item)
               .Must(item =>
                    readModel.Get()
                        .SingleOrDefault(model => (model.ResponseId != item.AggregateId) && (model.ShortName == item.ShortName)) is null)
                .WithName(nameof(IChangeMaterialType.ShortName))
                .WithErrorCode(Name + "_8")
                .WithSeverity(Severity.Error);
        }
    }
}
