/*
 * Validates requests to duplicate a script. It requires a script id, checks the new name against
 * file-name rules and for uniqueness, and checks experiment targets with a nested validator. It
 * also allows only certain changes between the stored script's content kind and the requested
 * script type. The two async rules read a SharedTransaction and an IScriptRepository from the
 * validation context data, so the caller must supply both before validating.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Scripts.Scripts.Validators;

public class DuplicateScriptCommandValidator : ContextAbstractValidator<DuplicateScriptCommand, DynamicValidationContext>
    {
        public DuplicateScriptCommandValidator()
        {
            RuleFor(x => x.ScriptId)
                .NotEmpty();

            RuleFor(x => x.Name)
                .IsFileNameConform()
                .CustomAsync(BeUniqueNameAsync);

            // The nested target checks run only for experiment targets; other target kinds get no
            // target validation here.
            When(x => x.ScriptTarget is ExperimentScriptTarget, () =>
            {
                RuleFor(x => x.ScriptTarget as ExperimentScriptTarget).NotNull().SetValidator(new ExperimentScriptTargetDtoValidator());
            });

            RuleFor(x => x.TargetScriptType)
                .NotNull()
                .CustomAsync(TypeMayNotChangeAsync);
        }

        private async Task TypeMayNotChangeAsync(ScriptTypeDto? type, ValidationContext<DuplicateScriptCommand> context, CancellationToken cancellationToken)
        {
            // The rule is attached to TargetScriptType, so the script id has to come from the
            // enclosing command rather than from the value being validated.
            var existingRequest = context.GetAncestorWithValueType<DuplicateScriptCommand>() ?? throw new ArgumentNullException($"{nameof(DuplicateScriptCommand)} expected");
            SharedTransaction transaction = context.GetFromContextData<SharedTransaction>();
            var scriptRepository = context.GetFromContextData<IScriptRepository>();
            var script = await scriptRepository.LoadAsync(existingRequest.ScriptId, transaction).ConfigureAwait(false);
            // When no script is found, this rule adds no failure.
            if(script != null)
            { 
                // Composer content may be duplicated as Lua or Composer, and Lua content only as
                // Lua. Any other content kind, or a null type, falls through to the failure; for
                // example, Lua content with Composer requested fails.
                switch(script.Content)
                {
                    case Domain.Common.Contract.ComposerContents.Models.ComposerScriptContent :
                        if(type == ScriptTypeDto.Lua) { return; }
                        if(type == ScriptTypeDto.Composer) { return; }
                        break;

                    case Domain.Common.Contract.LuaContents.Models.LuaScriptContent :
                        if(type == ScriptTypeDto.Lua) { return; }
                    break;
                }
                context.AddFailure(context.PropertyPath, $"The script type {script.Content.GetType().Name} may not change to {type}");
            }
        }

        private async Task BeUniqueNameAsync(string name, ValidationContext<DuplicateScriptCommand> context, CancellationToken cancellationToken)
        {
            var existingRequest = context.GetAncestorWithValueType<DuplicateScriptCommand>() ?? throw new ArgumentNullException($"{nameof(DuplicateScriptCommand)} expected");
            // The uniqueness check is handed to the shared helper, together with the source script
            // id and the requested target.
            await ScriptValidationHelper.BeUniqueNameHelperAsync(context, existingRequest.ScriptId, existingRequest.Name, existingRequest.ScriptTarget, false).ConfigureAwait(false);
        }
    }
