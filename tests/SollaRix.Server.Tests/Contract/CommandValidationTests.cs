/*
 * Tests how commands are validated. A CommandValidator runs FluentValidation rules against a
 * command, records on the command that it was validated, and stores its findings there. Each
 * FluentValidation failure becomes a contract ValidationResult that keeps its code, message and
 * property, and maps its severity by meaning. Exceptions can be turned into failures the same way.
 * The extensions BuildWithError, WithError and IsFileNameConform build error codes and messages
 * for rules.
 */
using FluentValidation;
using FluentValidation.Results;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Localization;

namespace SollaRix.Server.Tests.Contract;

public class CommandValidationTests
{
    [Fact]
    public void Validating_a_command_marks_it_validated_and_keeps_the_findings_with_their_codes()
    {
        // By = 0 breaks the GreaterThan(0) rule but passes LessThan(100), so exactly one finding
        // is expected: the error coded IncrementValidator-1.
        var command = new Increment { By = 0 };

        // The synchronous call returns false for an invalid command, yet still sets IsValidated,
        // so validated does not mean valid.
        var valid = new IncrementValidator().ValidateCommand(command);

        Assert.False(valid);
        Assert.True(command.IsValidated);
        var finding = Assert.Single(command.ValidationResult);
        Assert.Equal("IncrementValidator-1", finding.ErrorCode);
        Assert.Equal(ValidationErrorEnumeration.Error, finding.Severity);
        Assert.Equal(nameof(Increment.By), finding.PropertyName);
    }

    [Fact]
    public async Task A_valid_command_has_no_findings()
    {
        // 5 is above 0 and below 100, so neither the error rule nor the warning rule fires.
        var command = new Increment { By = 5 };

        Assert.True(await new IncrementValidator().ValidateCommandAsync(command));
        Assert.True(command.IsValidated);
        Assert.Empty(command.ValidationResult);
    }

    [Theory]
    [InlineData(Severity.Error, ValidationErrorEnumeration.Error)]
    [InlineData(Severity.Warning, ValidationErrorEnumeration.Warning)]
    [InlineData(Severity.Info, ValidationErrorEnumeration.Info)]
    public void FluentValidation_severities_are_mapped_by_meaning(Severity severity, ValidationErrorEnumeration expected)
    {
        // ErrorCode and Severity are set explicitly so the test can check that both carry over to
        // the result unchanged.
        var failure = new ValidationFailure("Name", "bad") { ErrorCode = "X-1", Severity = severity };

        var result = failure.ToValidationResult();

        Assert.Equal(expected, result.Severity);
        Assert.Equal("X-1", result.ErrorCode);
        Assert.Equal("bad", result.ErrorMessage);
        Assert.Equal("Name", result.PropertyName);
    }

    [Fact]
    public void An_exception_becomes_an_error_named_after_its_type()
    {
        // Chains exception to failure to result: the error code comes from the exception's type
        // name and the message from its Message.
        var result = new InvalidOperationException("nope").ToValidationFailure().ToValidationResult();

        Assert.Equal(nameof(InvalidOperationException), result.ErrorCode);
        Assert.Equal("nope", result.ErrorMessage);
        Assert.Equal(ValidationErrorEnumeration.Error, result.Severity);
    }

    private class Named
    {
        public string? Name { get; set; }

        public string? Text { get; set; }
    }

    private class BuiltValidator : AbstractValidator<Named>
    {
        public BuiltValidator()
        {
            // Without an argument, BuildWithError builds the code from the property name and the
            // validator's type name, including the generic arity suffix, as in
            // "Name_NotEmptyValidator`2".
            RuleFor(item => item.Name).NotEmpty().BuildWithError();
            // WithError takes the name of an ErrorCodes constant as the code and uses that
            // constant's value as the message.
            RuleFor(item => item.Text).NotNull().WithError(nameof(ErrorCodes.StringValueIsNull));
        }
    }

    [Fact]
    public void BuildWithError_codes_a_rule_by_property_and_validator_and_WithError_uses_the_message_of_the_code()
    {
        var result = new BuiltValidator().Validate(new Named());

        // The joined codes only serve as the message shown when the Any assertion below fails.
        var codes = string.Join(";", result.Errors.Select(item => item.ErrorCode + "/" + item.Severity));
        Assert.True(result.Errors.Any(item => item.ErrorCode == "Name_NotEmptyValidator`2" && item.Severity == Severity.Error), codes);
        Assert.Contains(result.Errors, item => item.ErrorCode == nameof(ErrorCodes.StringValueIsNull)
                                              && item.ErrorMessage == ErrorCodes.StringValueIsNull);
    }

    private class FileNameHolder
    {
        public string? FileName { get; set; }
    }

    private class FileNameValidator : AbstractValidator<FileNameHolder>
    {
        public FileNameValidator() => RuleFor(item => item.FileName).IsFileNameConform();
    }

    /// <summary>
    /// An inner space and a dot are accepted. An empty name, a leading or trailing space, a slash
    /// and null are each rejected with exactly one error carrying the fixed message.
    /// </summary>
    [Theory]
    [InlineData("cell 12.csv", true)]
    [InlineData("", false)]
    [InlineData(" lead", false)]
    [InlineData("trail ", false)]
    [InlineData("a/b", false)]
    [InlineData(null, false)]
    public void File_names_must_be_usable_on_disk(string? name, bool valid)
    {
        var result = new FileNameValidator().Validate(new FileNameHolder { FileName = name });

        Assert.Equal(valid, result.IsValid);
        if (!valid) Assert.Equal("Can not be used as Filename", Assert.Single(result.Errors).ErrorMessage);
    }
}
