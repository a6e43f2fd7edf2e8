/*
 * FluentValidation rules for any command that exposes a matchcode and description, each tagged
 * with the base class Name plus a suffix _1 to _7. A description longer than 500 characters is an
 * error, while a null or empty description only raises a warning. The matchcode must be present
 * and at most 30 characters. The last rule reads every insulation sleeve read model and rejects a
 * matchcode already held by another sleeve.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.InsulationSleeves;
using FluentValidation;
using System.Linq;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Aggregate.Validators
{
    public class InsulationSleeveValidator<T> : Contract.Infrastructure.Commands.ValidatorBase<T> where T : IChangeMatchcodeAndDescription
    {
        public InsulationSleeveValidator(IReadModelReader<InsulationSleeve> insulationSleeveReader) : base()
        {
            RuleFor(item => item.Description).MaximumLength(500).WithName($"{Name}_1").WithErrorCode($"{Name}_1").WithSeverity(Severity.Error);
            RuleFor(item => item.Description).NotNull().WithName($"{Name}_2").WithErrorCode($"{Name}_2").WithSeverity(Severity.Warning);
            RuleFor(item => item.Description).NotEmpty().WithName($"{Name}_3").WithErrorCode($"{Name}_3").WithSeverity(Severity.Warning);
            RuleFor(item => item.Matchcode).MaximumLength(30).WithName($"{Name}_4").WithErrorCode($"{Name}_4").WithSeverity(Severity.Error);
            RuleFor(item => item.Matchcode).NotEmpty().MaximumLength(30).WithName($"{Name}_5").WithErrorCode($"{Name}_5").WithSeverity(Severity.Error);
            RuleFor(item => item.Matchcode).NotNull().WithName($"{Name}_6").WithErrorCode($"{Name}_6").WithSeverity(Severity.Error);
            // Models whose ResponseId equals the command's AggregateId are skipped, so a sleeve
            // that keeps its own matchcode still passes.
            RuleFor(item => item).Must(item => insulationSleeveReader.Get().SingleOrDefault(model => model.ResponseId != item.AggregateId && model.Matchcode == item.Matchcode) == null).WithName("Matchcode").WithName($"{Name}_7").WithErrorCode($"{Name}_7").WithSeverity(Severity.Error);
        }
    }
}
