namespace SollaRix.Server.Domain.Scripts.Scripts.Validators;

using Commands.Validations;
using Server.Domain.Scripts.Contract.Requests;

using ExtendedValidator = Commands.Validations.ContextAbstractValidator<
  Contract.Requests.DeleteScriptCommand,
  Commands.Validations.DynamicValidationContext>;

/// <summary>
/// A Validator for <see cref="DeleteScriptCommand"/>.
/// </summary>
public class DeleteScriptCommandValidator : ExtendedValidator
{
  /// <summary>
  /// Initializes a new instance of the <see cref="DeleteScriptCommandValidator"/> class.
  /// </summary>
  public DeleteScriptCommandValidator()
  {
  }
}
