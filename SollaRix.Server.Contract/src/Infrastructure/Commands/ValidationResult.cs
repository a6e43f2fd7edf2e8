namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// One validation finding of a command: a code, a message, the property it concerns and its
/// severity. Only Error severity makes a command invalid (see AggregateBase).
/// </summary>
public class ValidationResult
{
    public string? ErrorCode { get; set; }

    public string? ErrorMessage { get; set; }

    public string? PropertyName { get; set; }

    public ValidationErrorEnumeration Severity { get; set; }

    public override string ToString() => $"{Severity} {ErrorCode}: {ErrorMessage}";
}
