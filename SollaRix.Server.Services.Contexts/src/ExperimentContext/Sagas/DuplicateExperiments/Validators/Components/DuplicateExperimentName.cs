/*
 * A reusable FluentValidation rule set for any type exposing a Name, checking presence, length,
 * filename conformity and uniqueness against stored experiment names. Error codes are built from
 * the validator's Name plus a numeric suffix.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateExperiments.Validators.Components {
    using System.Linq;
    using SollaRix.Server.Contract;
    using SollaRix.Server.Contract.Infrastructure.Commands;
    using SollaRix.Server.Contract.Infrastructure.Queries;
    using FluentValidation;

    public class DuplicateExperimentName<T> : ValidatorBase<T> where T : IDuplicateExperimentName
    {
        public DuplicateExperimentName(IReadModelReader<DuplicateExperimentSagaExperiment> reader) : base()
        {
            this.RuleFor(item => item.Name)
                .NotNull()
                .WithErrorCode($"{this.Name}_1")
                .BuildWithError();

            // Both limits are inclusive, so "ab" passes and a 256-character name fails;
            // FluentValidation skips the length check for null, which only the NotNull rule
            // reports.
            this.RuleFor(item => item.Name)
                .Length(2, 255)
                .WithErrorCode($"{this.Name}_2")
                .BuildWithError();

            // This rule sets a message but no error code.
            this.RuleFor(item => item.Name)
                .IsFileNameConform()
                .WithMessage("Name is not filename conform.")
                .BuildWithError();

            // The rule takes the whole item so the lambda can read its Name, and WithName labels
            // the failure as Name. Each check reads every stored entry; == makes the match
            // case-sensitive, and SingleOrDefault throws if two stored entries share the name.
            this.RuleFor(item => item)
                .Must(item => reader.Get().SingleOrDefault(model => model.Name == item.Name) == null)
                .WithName("Name")
                .WithErrorCode($"{this.Name}_3")
                .WithMessage("Specified Name already exists.")
                .BuildWithError();
        }
    }
}
