/*
 * Checks lower plunger commands with FluentValidation rules built once in the constructor, tagging
 * each failure with Name plus a suffix from 1 to 9. A missing or blank description only warns,
 * while matchcode, material type and height problems are errors. The matchcode is checked against
 * the lower plunger read model for a clash, and the material type id against the aggregate
 * repository.
 */
using System.Linq;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Aggregate.Validators;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Aggregate;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.LowerPlungers;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Aggregate.Validators;

public class LowerPlungerValidator<T> : ValidatorBase<T> where T : IChangeMatchcodeAndDescription
{
    public LowerPlungerValidator(IReadModelReader<LowerPlunger> lowerPlungerReader, IAggregateRepository aggregateRepository)
    {
        RuleFor(item => item.Description).MaximumLength(500).WithErrorCode(Name + "_1").WithSeverity(Severity.Error);
        RuleFor(item => item.Description).NotNull().WithErrorCode(Name + "_2").WithSeverity(Severity.Warning);
        // A null description fails both this rule and the NotNull warning above.
        RuleFor(item => item.Description).NotEmpty().WithErrorCode(Name + "_3").WithSeverity(Severity.Warning);
        
        RuleFor(item => item.Matchcode).MaximumLength(30).WithErrorCode(Name + "_4").WithSeverity(Severity.Error);
        // An empty matchcode fails here, and a 31-character one fails both this rule and the one
        // above.
        RuleFor(item => item.Matchcode).NotEmpty().MaximumLength(30).WithErrorCode(Name + "_5").WithSeverity(Severity.Error);
        RuleFor(item => item.Matchcode).NotNull().WithErrorCode(Name + "_6").WithSeverity(Severity.Error);
        RuleFor(item => item).Must(item =>
        {
            // Skips the record with this command's own AggregateId, so saving an unchanged
            // matchcode passes, while taking another record's matchcode fails.
            LowerPlunger model = lowerPlungerReader.Get()
                                               .SingleOrDefault(model => (model.ResponseId != (item as ICommunicationObject)!.AggregateId) && (model.Matchcode == (item as IChangeMatchcodeAndDescription)!.Matchcode));
            return model == null;
        }).WithName(nameof(IChangeMatchcodeAndDescription.Matchcode)).WithErrorCode(Name + "_7").WithSeverity(Severity.Error);
        
        RuleFor(item => item.MaterialTypeId).MustAsync((item, _) => aggregateRepository.ExistsAsync<MaterialTypeAggregate>(item)).WithErrorCode(Name + "_8").WithSeverity(Severity.Error).WithName("Material Type");
        // The range is inclusive: 0 and 1000 pass, and 1001 fails with the default Error severity.
        RuleFor(item => item.Height).InclusiveBetween(0, 1000).WithMessage(_ => "Value must be between 0 and 1000.").WithErrorCode(Name + "_9");
    }
}
