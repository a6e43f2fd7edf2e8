using FluentValidation;

namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// Base of the reusable rule sets that command validators include (one per command part, e.g.
/// "carries a cell group id"). Name is the rule set's class name without generic arity, used as
/// prefix of error codes ("Name_1"). The *ErrorCodeMap helpers give the label that
/// Extentions.BuildWithError(Func) sets as the rule's display name, e.g. "AxisName_NotNull".
/// </summary>
public abstract class ValidatorBase<T> : AbstractValidator<T>
{
    protected ValidatorBase()
    {
        Name = ShortName(GetType());
    }

    /// <summary>
    /// The validator's class name without generic arity, e.g. "CellGroupId" for CellGroupId&lt;T&gt;.
    /// </summary>
    protected string Name { get; }

    protected Func<T, string> NotNullErrorCodeMap() => _ => $"{Name}_NotNull";

    protected Func<T, string> NotEmptyErrorCodeMap() => _ => $"{Name}_NotEmpty";

    protected Func<T, string> IsNullOrEmptyErrorCodeMap() => _ => $"{Name}_IsNullOrEmpty";

    protected Func<T, string> LengthErrorCodeMap() => _ => $"{Name}_Length";

    protected Func<T, string> MinMaxLengthErrorCodeMap(int min, int max) => _ => $"{Name}_Length_{min}_{max}";

    internal static string ShortName(Type type)
    {
        var name = type.Name;
        var backtick = name.IndexOf('`');
        return backtick > 0 ? name[..backtick] : name;
    }
}

/// <summary>
/// Validator of one command type. The event-sourced command handler runs the command's validator
/// before the aggregate processes it; a command that was not validated, or has a finding of Error
/// severity, is refused by AggregateBase.Process. ValidateCommand runs the rules and records the
/// outcome on the command (IsValidated and ValidationResult).
/// </summary>
public abstract class CommandValidator<T> : ValidatorBase<T> where T : ICommand
{
    /// <summary>
    /// Validates the command and stores the findings on it; returns whether no finding has Error
    /// severity.
    /// </summary>
    public bool ValidateCommand(T command)
    {
        var result = Validate(command);
        return Apply(command, result);
    }

    public async Task<bool> ValidateCommandAsync(T command, CancellationToken token = default)
    {
        var result = await ValidateAsync(command, token).ConfigureAwait(false);
        return Apply(command, result);
    }

    private static bool Apply(T command, FluentValidation.Results.ValidationResult result)
    {
        var findings = result.Errors.Select(failure => failure.ToValidationResult()).ToList();
        command.ValidationResult = command.ValidationResult?.Concat(findings).ToList() ?? findings;
        command.IsValidated = true;
        return findings.All(item => item.Severity != ValidationErrorEnumeration.Error);
    }
}
