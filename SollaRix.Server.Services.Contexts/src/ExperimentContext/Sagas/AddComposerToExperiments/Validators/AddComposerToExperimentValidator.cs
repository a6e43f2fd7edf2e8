/*
 * Validates an AddComposerToExperiment command before the saga runs. It first requires a non-null,
 * non-empty list with no null entries, then checks each entry. For each entry it requires ids,
 * checks that the referenced composer exists in the read model and that the new composer id is not
 * yet a stored aggregate, and checks the name's length, file-name rules and uniqueness. The
 * existence check on the new id is asynchronous, so FluentValidation requires the validator to be
 * run through ValidateAsync.
 */
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;
using FluentValidation;
using System.Threading.Channels;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.AddComposerToExperiments.Validators
{
    public class AddComposerToExperimentValidator : CommandValidator<AddComposerToExperiment>
    {
        public AddComposerToExperimentValidator(
            IReadModelReader<AddComposerToExperimentSagaScriptComposer> scriptComposerReader,
            IAggregateRepository repository)
        {
            // Validation stops at the first failing rule, so a null ComposerList ends validation
            // before the Any() rule would dereference it.
            ClassLevelCascadeMode = CascadeMode.Stop;

            RuleFor(item => item.ComposerList)
            .NotNull()
            .BuildWithError();


            // The rule targets a computed expression rather than a property, so it needs an
            // explicit name.
            RuleFor(item => item.ComposerList.Any())
            .Equal(true)
            .WithMessage("Importlist is empty")
            .WithName("Property1")
            .BuildWithError();


            // Rejecting null entries here keeps the child rules below from dereferencing a null
            // composer.
            RuleForEach(item => item.ComposerList)
            .NotNull()
            .BuildWithError();

            RuleForEach(item => item.ComposerList)
            .ChildRules(rules =>
            {
                rules.RuleFor(composer => composer.CellGroupId)
                .NotEmpty()
                .BuildWithError(); ;

                rules.RuleFor(composer => composer.ComposerId)
                .NotEmpty()
                .BuildWithError();

                // Get() is scanned again on every call; SingleOrDefault throws instead of failing
                // the rule if two read models share the ResponseId.
                rules.RuleFor(item => item.ComposerId)
                .Must(composerId => scriptComposerReader.Get().SingleOrDefault(item => item.ResponseId == composerId) is not null)
                .WithMessage("ScriptComposer does not exist.")
                .WithName("ScriptComposer")
                .WithErrorCode(Name + "_1")
                .BuildWithError();

                rules.RuleFor(item => item.NewComposerId)
                .NotEmpty()
                .WithName("Experimentcomposer")
                .BuildWithError();

                // Passes only when the repository reports no ComposerAggregate with this id, so
                // reusing an existing id is rejected.
                rules.RuleFor(item => item.NewComposerId)
                .MustAsync(async (newComposerId, _) => !await repository.ExistsAsync<Aggregates.Composer.Aggregate.ComposerAggregate>(newComposerId).ConfigureAwait(false))
                .WithMessage("NewComposerId already exists.")
                .WithName("Experimentcomposer")
                .BuildWithError();

                rules.RuleFor(item => item.Name)
                .NotEmpty()
                .WithErrorCode(Name + "_1")
                .WithSeverity(Severity.Error);

                // Bounds are inclusive: "A" fails, a two-character name passes, and a
                // 256-character name fails.
                rules.RuleFor(item => item.Name)
                .Length(2, 255)
                .WithErrorCode(Name + "_2")
                .WithSeverity(Severity.Error);

                rules.RuleFor(item => item.Name)
                .IsFileNameConform()
                .BuildWithError();

                // When the referenced composer exists, no other composer in that composer's
                // experiment and cell group may have this name. Example: composer X in experiment
                // E and group G, and composer Y in E and G named "Mix"; adding an entry named
                // "Mix" that refers to X fails.
                rules.RuleFor(item => item)
                .Must(item =>
                {
                    var existing = scriptComposerReader.Get().SingleOrDefault(model => model.ResponseId == item.ComposerId);
                    if (existing is not null)
                    {
                        return scriptComposerReader.Get().SingleOrDefault(
                            model => model.ResponseId != existing.ResponseId && model.Name == item.Name 
                            && model.ExperimentId == existing.ExperimentId
                            && model.CellGroupId == existing.CellGroupId) is null;
                    }

                    // Reached only when ComposerId matches no read model; the name is then checked
                    // only against experiment composers in the entry's own cell group.
                    return scriptComposerReader.Get().SingleOrDefault(
                        model => model.Name == item.Name
                        && model.CellGroupId == item.CellGroupId
                        && model.IsExperimentComposer) is null;
                })
                .WithName("Name")
                .WithErrorCode(Name + "_3")
                .WithSeverity(Severity.Error);
            })
            .BuildWithError();
        }
    }
}
