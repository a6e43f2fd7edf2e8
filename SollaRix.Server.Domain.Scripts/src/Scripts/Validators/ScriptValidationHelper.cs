/*
 * Provides FluentValidation helpers for script commands: a unique-name check within a target's
 * scope, a guard against saving over built-in scripts, and Lua syntax and runtime checks. The
 * database helpers read the shared transaction and script repository from the validation context
 * data, so the caller must put both there before validating. The Lua checks add warnings only.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Common;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Scripts.LuaScripts.Checkers;
using SollaRix.Server.Domain.Scripts.Scripts.Models;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;
using FluentValidation.Results;
using SollaRix.Server.Domain.Scripts.Contract.Requests;

namespace SollaRix.Server.Domain.Scripts.Scripts.Validators;

public static class ScriptValidationHelper {
    /// <summary>
    /// Master-data names must be unique among master-data scripts, and experiment script names
    /// within the same experiment and cell group. The name is trimmed before the lookup, and any
    /// other target type throws NotSupportedException.
    /// </summary>
    public static async Task BeUniqueNameHelperAsync<T>(ValidationContext<T> context,
        Guid? currentEditedScriptId, string name, IScriptTarget target, bool ignoreSelf) {
        SharedTransaction sharedTransaction = context.GetFromContextData<SharedTransaction>();
        IScriptRepository scriptRepository = context.GetFromContextData<IScriptRepository>();
        if (target is MasterDataScriptTarget) {
            Script[] existingCellsByName = await scriptRepository.LoadAllForMasterDataByNameAsync(
                nameof(Script.Name), name?.Trim(), sharedTransaction
            ).ConfigureAwait(false);

            CheckForError(context, currentEditedScriptId, name, ignoreSelf, existingCellsByName);
        }
        else if (target is ExperimentScriptTarget experimentScriptTarget) {
            Script[] existingCellsByName = await scriptRepository.LoadAllByExperimentAndFieldNameAsync(
                experimentScriptTarget.ExperimentId, experimentScriptTarget.ExperimentCellGroupId, nameof(Script.Name),
                name?.Trim(), sharedTransaction
            ).ConfigureAwait(false);

            CheckForError(context, currentEditedScriptId, name, ignoreSelf, existingCellsByName);
        }
        else {
            throw new NotSupportedException("IScriptTarget has an unsupported value");
        }
    }


    /// <summary>
    /// With ignoreSelf, a match that has the edited script's own id is skipped: editing script A
    /// passes when the lookup returns only A, but fails when it returns A and B. Without
    /// ignoreSelf, any match fails. The message shows the untrimmed name.
    /// </summary>
    private static void CheckForError<T>(ValidationContext<T> context, Guid? currentEditedScriptId, string name, bool ignoreSelf, Script[] existingScriptsByName) {
        if (ignoreSelf) {
            if (existingScriptsByName.Any(item => item.Id != currentEditedScriptId)) {
                context.AddFailure(context.PropertyPath, $"The provided name {name} already exists.");
            }
        }
        else {
            if (existingScriptsByName.Any()) {
                context.AddFailure(context.PropertyPath, $"The provided name {name} already exists.");
            }
        }
    }

    public static async Task MustNotBeBuiltinAsync<T>(MasterDataScriptTarget scriptTarget,
        ValidationContext<T> context, CancellationToken cancellationToken) {
        SharedTransaction sharedTransaction = context.GetFromContextData<SharedTransaction>();
        IScriptRepository scriptRepository = context.GetFromContextData<IScriptRepository>();
        // The command is found among the ancestors of the validated value, so this rule throws
        // unless it runs under a CreateOrUpdateScriptCommand.
        CreateOrUpdateScriptCommand command = context.GetAncestorWithValueType<CreateOrUpdateScriptCommand>() ??
                                              throw new ArgumentNullException("CreateOrUpdateScriptCommand expected");
        // A script id with no stored script gives null and passes. Only a stored built-in script
        // adds a failure.
        if ((await scriptRepository.LoadExistingOrDefaultAsync(command.ScriptId, sharedTransaction)
                .ConfigureAwait(false))?.IsBuiltin == true) {
            context.AddFailure("To edit a built-in script, first duplicate it or add it to an experiment.");
        }
    }

    public static Task CheckSyntaxAsync<T>(string? content, ValidationContext<T> context,
        CancellationToken cancellationToken) {
        // Null content is skipped. The check runs synchronously, so a completed task is returned.
        if (content == null) {
            return Task.CompletedTask;
        }

        LuaScriptCheckerError? error = new LuaScriptChecker().CheckSyntax(content);
        // Import items are named by their Name in quotes, so the message points to the failing
        // item. Any other instance is called "The script".
        string nameToUse = context.InstanceToValidate is ImportScriptCommandItem asImportCommand
            ? $"\"{asImportCommand.Name}\""
            : "The script";
        if (error != null) {
            // The problem is reported as a warning, not an error, and carries the checker's line
            // number, message and code block.
            context.AddFailure(new ValidationFailure {
                Severity = Severity.Warning, PropertyName = context.PropertyPath,
                ErrorMessage =
                    $"{nameToUse} has a syntax error at {error.LineNumber}.\nMessage: {error.Message}.\nCode:\n{error.CodeBlock}"
            });
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Follows the same flow as CheckSyntaxAsync but runs the checker's runtime check and reports a
    /// runtime-error warning.
    /// </summary>
    public static Task CheckRuntimeAsync<T>(string? content, ValidationContext<T> context,
        CancellationToken cancellationToken) {
        if (content == null) {
            return Task.CompletedTask;
        }

        LuaScriptCheckerError? error = new LuaScriptChecker().CheckRunTime(content);
        string nameToUse = context.InstanceToValidate is ImportScriptCommandItem asImportCommand
            ? $"\"{asImportCommand.Name}\""
            : "The script";
        if (error != null) {
            context.AddFailure(new ValidationFailure {
                Severity = Severity.Warning, PropertyName = context.PropertyPath,
                ErrorMessage =
                    $"{nameToUse} has a runtime error at {error.LineNumber}.\nMessage: {error.Message}.\nCode:\n{error.CodeBlock}"
            });
        }

        return Task.CompletedTask;
    }
}
