/*
 * Validates a request to import one or more base64-encoded script files into a script target.
 * Command-level rules check the target and reject duplicate file names within the request.
 * Per-file rules check content and type, decode the content and, for Lua scripts, run syntax and
 * runtime checks. Uniqueness of each name against the target goes through a shared helper.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Domain.Scripts.Scripts.Dtos;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Scripts.Scripts.Validators;

public class ImportScriptCommandValidator : ContextAbstractValidator<ImportScriptCommand, DynamicValidationContext>
{
    public ImportScriptCommandValidator()
    {
        _ = RuleFor(x => x.Files).NotNull().NotEmpty();
        // Only experiment targets carry extra rules, all four identifiers and initial names must
        // be non-empty, while other target types need only be non-null.
        _ = RuleFor(x => x.ScriptTarget).NotNull().ChildRules(target =>
        {
            _ = target.When(content => content is ExperimentScriptTargetDto, () =>
            {
                _ = target.RuleFor(x => ((ExperimentScriptTargetDto)x).ExperimentId).NotEmpty();
                _ = target.RuleFor(x => ((ExperimentScriptTargetDto)x).ExperimentGroupId).NotEmpty();
                _ = target.RuleFor(x => ((ExperimentScriptTargetDto)x).InitialExperimentName).NotEmpty();
                _ = target.RuleFor(x => ((ExperimentScriptTargetDto)x).InitialExperimentGroupName).NotEmpty();
            });
        });
        _ = RuleFor(x => x.Files).Cascade(CascadeMode.Stop).NotNull().Custom((list, context) =>
        {
            // Counts names against distinct names, so files named a, a, b give 3 versus 2 and one
            // failure for the whole list; Stop keeps this from running on a null list.
            if (list.Length != list.DistinctBy(item => item.Name).Count())
            {
                context.AddFailure("At least two scripts have identical names");
            }
        });
        // In the child rules, Stop lets a null decode skip the Lua checks, and each
        // CurrentValidator condition limits its ScriptType test to the check just before it.
        _ = RuleForEach(x => x.Files).NotNull().CustomAsync(BeUniqueNameAsync).ChildRules(i =>
        {
            _ = i.RuleFor(item => item.ContentBase64).NotNull();
            _ = i.RuleFor(item => item.ScriptType).NotNull();
            // If encoding did not work the item is invalid
            _ = i.RuleFor(item => item.ContentBase64.DecodeBase64ToString()).Cascade(CascadeMode.Stop).NotNull()
                .CustomAsync(ScriptValidationHelper.CheckSyntaxAsync).When(item => item.ScriptType == ScriptTypeDto.LuaScript, ApplyConditionTo.CurrentValidator)
                .CustomAsync(ScriptValidationHelper.CheckRuntimeAsync).When(item => item.ScriptType == ScriptTypeDto.LuaScript, ApplyConditionTo.CurrentValidator)
                // A missing content is already reported by NotNull above.
                .When(item => item.ContentBase64 is not null);
        });
    }
    
    private async Task BeUniqueNameAsync(ImportScriptCommandItem importItem, ValidationContext<ImportScriptCommand> context, CancellationToken cancellationToken)
    {
        // The item validator has no direct access to the command, so its ScriptTarget is reached
        // through the ancestor lookup; without one, validation throws rather than reporting a
        // failure.
        var command = context.GetAncestorWithValueType<ImportScriptCommand>() ?? throw new ArgumentNullException("ImportScriptCommand expected");
        await ScriptValidationHelper.BeUniqueNameHelperAsync(context, null, importItem.Name, command.ScriptTarget, false).ConfigureAwait(false);
    }
}
