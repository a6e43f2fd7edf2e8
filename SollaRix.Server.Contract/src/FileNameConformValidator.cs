using FluentValidation;
using FluentValidation.Validators;

namespace SollaRix.Server.Contract;

/// <summary>
/// Checks that a value can be used as a file name: a non-empty string without leading or
/// trailing white space and without characters the platform forbids in file names. Any failure
/// gives the message handed to the constructor.
/// </summary>
public class FileNameConformValidator<T, TProperty> : PropertyValidator<T, TProperty>
{
    private readonly string _errorMessage;
    private readonly HashSet<char> _invalidCharacters = new(Path.GetInvalidFileNameChars());

    public FileNameConformValidator(string errorMessage)
    {
        _errorMessage = errorMessage;
    }

    public override string Name => "FileNameConformValidator";

    protected override string GetDefaultMessageTemplate(string errorCode) => _errorMessage;

    public override bool IsValid(ValidationContext<T> context, TProperty value) =>
        value is string text
        && text.Length > 0
        && !char.IsWhiteSpace(text[0])
        && !char.IsWhiteSpace(text[^1])
        && !text.Any(_invalidCharacters.Contains);
}
