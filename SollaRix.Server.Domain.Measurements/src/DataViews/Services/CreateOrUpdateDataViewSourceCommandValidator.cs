/*
 * Holds the FluentValidation rules for a command that creates or updates a data view source. All
 * rules are registered in the constructor: the command needs a name and at least one slot, and
 * each slot needs an id and a name. Each slot also needs a script execution whose experiment, test
 * cell and script parts carry non-empty ids and names.
 */
namespace SollaRix.Server.Domain.Measurements.DataViews.Services;

using System.Linq.Expressions;
using Commands.Validations;
using Contract.DataViews;
using FluentValidation;

public class
    CreateOrUpdateDataViewSourceCommandValidator : ContextAbstractValidator<
    CreateOrUpdateDataViewSourceCommand,
    DynamicValidationContext>
{
    public CreateOrUpdateDataViewSourceCommandValidator()
    {
        // Each WithMessage replaces the text only for the rule just before it, so rules without
        // one report the library's default message.
        RuleFor(i => i.Name)
            .NotEmpty()
            .WithMessage("Please enter a name");

        // NotEmpty fails on a null or empty Slots list, so an empty list reports the data source
        // message.
        RuleFor(i => i.Slots)
            .NotEmpty()
            .WithMessage("Please select at least one data source")
            .NotNull();

        // Each slot is checked separately, and its failures are reported under indexed paths such
        // as Slots[0].Name.
        RuleForEach(i => i.Slots)
            .ChildRules(slot =>
            {
                slot.RuleFor(s => s.SlotId)
                    .NotEmpty();

                slot.RuleFor(s => s.Name)
                    .NotEmpty()
                    .WithMessage("Please name your data sources");

                // NotEmpty here is what reports a missing script execution, because the nested
                // ChildRules only run on an object that is present.
                slot.RuleFor(s => s.ScriptExecution)
                    .NotEmpty()
                    .WithMessage("Please select script data")
                    .ChildRules(se =>
                    {
                        se.RuleFor(s => s.ScriptExecutionId)
                            .NotEmpty()
                            .WithMessage("Please select script data");

                        // Experiment, TestCell and Script each follow the same pattern: NotEmpty
                        // rejects a missing object, and its ChildRules then check the id and name
                        // fields.
                        se.RuleFor(s => s.Experiment)
                            .NotEmpty()
                            .ChildRules(e =>
                            {
                                e.RuleFor(i => i.ExperimentId)
                                    .NotEmpty();

                                e.RuleFor(i => i.ExperimentName)
                                    .NotEmpty();

                                e.RuleFor(i => i.ExperimentCellGroupId)
                                    .NotEmpty();

                                e.RuleFor(i => i.ExperimentCellGroupName)
                                    .NotEmpty();
                            });

                        se.RuleFor(s => s.TestCell)
                            .NotEmpty()
                            .ChildRules(e =>
                            {
                                e.RuleFor(i => i.TestCellId)
                                    .NotEmpty();

                                e.RuleFor(i => i.CellTag)
                                    .NotEmpty();
                            });

                        se.RuleFor(s => s.Script)
                            .NotEmpty()
                            .ChildRules(e =>
                            {
                                e.RuleFor(i => i.ScriptId)
                                    .NotEmpty();

                                e.RuleFor(i => i.ScriptName)
                                    .NotEmpty();
                            });
                    });
            });
    }
}
