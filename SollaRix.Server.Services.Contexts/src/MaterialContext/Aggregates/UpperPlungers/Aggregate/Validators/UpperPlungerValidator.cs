/*
 * FluentValidation rules for any matchcode-and-description command on upper plungers: length and
 * presence checks on both fields, a matchcode uniqueness check against upper plunger read models,
 * and an async check that the referenced material type exists. Description problems other than
 * length only warn.
 */
using System.Linq;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Aggregate;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.UpperPlungers;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Aggregate.Validators
{
    public class UpperPlungerValidator<T>: ValidatorBase<T> where T : IChangeMatchcodeAndDescription
    {
        public UpperPlungerValidator(IReadModelReader<UpperPlunger> upperPlungerReader, IAggregateRepository repository)
        {
            RuleFor(x => x.Description)
                .MaximumLength(500)
                .WithErrorCode($"{Name}_1");
            
            // A null description fails both this rule and the NotNull rule below, so it raises two
            // warnings, _2 and _3.
            RuleFor(x => x.Description)
                .NotEmpty()
                .WithErrorCode($"{Name}_2")
                .WithSeverity(Severity.Warning);
            
            RuleFor(x => x.Description)
                .NotNull()
                .WithErrorCode($"{Name}_3")
                .WithSeverity(Severity.Warning);
            
            RuleFor(x => x.Matchcode)
                .MaximumLength(30)
                .WithErrorCode($"{Name}_4");
            
            // MaximumLength lets null through, so this rule and the NotEmpty rule below are what
            // catch a missing matchcode.
            RuleFor(x => x.Matchcode)
                .NotNull()
                .WithErrorCode($"{Name}_5");

            RuleFor(x => x.Matchcode)
                .NotEmpty()
                .WithErrorCode($"{Name}_6")
                .WithSeverity(Severity.Error);
            
            // Passes when no read model whose ResponseId differs from the command's AggregateId
            // has an equal matchcode, so a record keeping its own matchcode is accepted.
            RuleFor(x => x)
                .Must(item => upperPlungerReader.Get()
                    .SingleOrDefault(model =>
                        model.ResponseId != item.AggregateId && model.Matchcode == item.Matchcode) == null)
                .WithErrorCode($"{Name}_7")
                .WithName("Matchcode");

            // Fails with an error when the repository reports no MaterialTypeAggregate for the
            // given id.
            RuleFor(x => x.MaterialTypeId)
                .MustAsync((item, _)=> repository.ExistsAsync<MaterialTypeAggregate>(item))
                .WithErrorCode($"{Name}_8")
                .WithSeverity(Severity.Error)
                .WithName("Material Type");
        }
    }
}
