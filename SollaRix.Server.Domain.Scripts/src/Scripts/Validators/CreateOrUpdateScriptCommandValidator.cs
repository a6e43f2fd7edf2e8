/*
 * Validates a command that creates or updates a script before it is carried out. The name must fit
 * file-name rules, pass a uniqueness check within its target and pass a helper check on name
 * changes. The target must be set and is checked according to its subtype. The content must be
 * set, must keep the stored script's content type on update, and is checked by a Lua or composer
 * validator. The async checks read a shared transaction and the script repository from the
 * validation context data.
 */
namespace SollaRix.Server.Domain.Scripts.Scripts.Validators;

using System;
using System.Threading;
using System.Threading.Tasks;

using Commands.Validations;
using FluentValidation;
using Server.Domain.Common;
using Server.Domain.Common.Contract.ComposerContents.Models;
using Server.Domain.Common.Contract.LuaContents.Models;
using Server.Domain.Common.Contract.Scripts;
using Server.Domain.Common.ComposerContents.Validators;
using Server.Domain.Scripts.Contract.Requests;
using Server.Utils.Server.Database;
using Server.Utils.Server.Validation;
using SollaRix.Server.Utils.Server;
using ExtendedValidator = Commands.Validations.ContextAbstractValidator<
  Contract.Requests.CreateOrUpdateScriptCommand,
  Commands.Validations.DynamicValidationContext>;

/// <summary>
/// A Validator for <see cref="CreateOrUpdateScriptCommand"/>.
/// </summary>
public class CreateOrUpdateScriptCommandValidator : ExtendedValidator
{
  /// <summary>
  /// Initializes a new instance of the <see cref="CreateOrUpdateScriptCommandValidator"/> class.
  /// </summary>
  public CreateOrUpdateScriptCommandValidator()
  {
    this.RuleFor(x => x.Name)
        .IsFileNameConform()
        .CustomAsync(this.BeUniqueNameAsync)
        .CustomAsync(ScriptExperimentTargetValidationHelper.ExecutedScriptMayNotChangeNameAsync);

    this.RuleFor(x => x.ScriptTarget)
        .NotNull();

    // The cast sits inside the When, so only experiment targets reach it, and every other target
    // subtype skips this rule.
    this.When(x => x.ScriptTarget is ExperimentScriptTarget, () => this.RuleFor(x => (ExperimentScriptTarget)x.ScriptTarget!)
      .NotNull()
      .SetValidator(new ExperimentScriptTargetDtoValidator()));

    this.When(x => x.ScriptTarget is MasterDataScriptTarget, () => this.RuleFor(x => (MasterDataScriptTarget)x.ScriptTarget!)
        .NotNull()
        .CustomAsync(ScriptValidationHelper.MustNotBeBuiltinAsync));

    this.RuleFor(x => x.Content)
        .NotNull()
        .CustomAsync(this.TypeMayNotChangeAsync)
        .ChildRules(scriptContent =>
        {
            // Lua script
            scriptContent.When(
            content => content is LuaScriptContent,
            () =>
            {
                // Stop cascade means a Lua script whose syntax check fails is not also put through
                // the runtime check.
                scriptContent.RuleFor(x => (LuaScriptContent)x)
                  .Cascade(CascadeMode.Stop)
                  .NotNull()
                  .CustomAsync((luaScriptContent, context, ct) => ScriptValidationHelper.CheckSyntaxAsync(luaScriptContent.Code, context, ct))
                  .CustomAsync((luaScriptContent, context, ct) => ScriptValidationHelper.CheckRuntimeAsync(luaScriptContent.Code, context, ct));
            });

            scriptContent.When(
            content => content is ComposerScriptContent,
            () =>
            {
                scriptContent.RuleFor(x => (ComposerScriptContent)x)
                  .NotNull()
                  .SetValidator(new ComposerContentDtoValidation());
            });
        });
  }

  /// <summary>
  /// Only an update whose ID matches a stored script is checked; a create, or an ID with no stored
  /// script, passes. The comparison uses exact runtime types. For example, stored Lua content with
  /// incoming composer content fails, naming LuaScriptContent and ComposerScriptContent.
  /// </summary>
  private async Task TypeMayNotChangeAsync(IScriptContent content, ValidationContext<CreateOrUpdateScriptCommand> context, CancellationToken cancellationToken)
  {
    // The command is needed for its ScriptId, because this rule receives only the content.
    var command = context.GetAncestorWithValueType<CreateOrUpdateScriptCommand>() ?? throw new ArgumentNullException("CreateOrUpdateScriptCommand expected");

    // Check if the request was an update with the same script ID.
    var sharedTransaction = context.GetFromContextData<SharedTransaction>();
    var scriptRepository = context.GetFromContextData<IScriptRepository>();


    // The repository is dereferenced only in this branch, so the context data must hold it for
    // updates.
    if (command.ScriptId.HasValue)
    {
      var script = await scriptRepository!.LoadAsync(command.ScriptId.Value, sharedTransaction).ConfigureAwait(false);

      if (script != null)
      {
        // A script may not change the type (e.g. change a SQL script to a Lua script).
        if (script.Content.GetType() != content?.GetType())
        {
          // Null incoming content also differs from the stored type and fails here, with an empty
          // name in the message.
          context.AddFailure(context.PropertyPath, $"The script type {script.Content.GetType().Name} may not change to {content?.GetType().Name}");
        }
      }
    }
  }

  private async Task BeUniqueNameAsync(string name, ValidationContext<CreateOrUpdateScriptCommand> context, CancellationToken cancellationToken)
  {
    // The command's ID is passed with ignoreSelf so the helper can tell the edited script apart
    // from other scripts.
    var command = context.GetAncestorWithValueType<CreateOrUpdateScriptCommand>() ?? throw new ArgumentNullException("CreateOrUpdateScriptCommand expected");
    // The edited script's own name is no clash, so saving it under its name passes.
    await ScriptValidationHelper.BeUniqueNameHelperAsync(context, command.ScriptId, command.Name, command.ScriptTarget, ignoreSelf: true).ConfigureAwait(false);
  }
}
