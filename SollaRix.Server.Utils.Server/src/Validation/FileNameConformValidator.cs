using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FluentValidation.Validators;

namespace SollaRix.Server.Utils.Server.Validation;

/// <summary>
/// Validates that a string value is usable as a file name: it must not be empty,
/// must not start or end with whitespace and must not contain invalid file name characters.
/// </summary>
public class FileNameConformValidator<T, TProperty> : PropertyValidator<T, TProperty>
{
    /// <summary>
    /// Built once per instance from the platform's invalid file name characters, so the set differs
    /// between operating systems.
    /// </summary>
    private readonly HashSet<char> _errorChars;

    public FileNameConformValidator()
    {
        var errorChars = new HashSet<char>();

        // Add invalid file name chars as errorChars
        foreach (var character in Path.GetInvalidFileNameChars())
            errorChars.Add(character);

        _errorChars = errorChars;
    }

    public override string Name => "FileNameConformValidator";

    protected virtual string ErrorMessage => "This value is not suitable as a filename due to invalid characters.";
    protected virtual string EmptyErrorMessage => "'{PropertyName}' must not be empty.";

    /// <summary>
    /// Every failure branch supplies the ErrorMessage argument, so the final text is chosen per
    /// case in IsValid.
    /// </summary>
    protected override string GetDefaultMessageTemplate(string errorCode)
    {
        return "{ErrorMessage}";
    }


    public override bool IsValid(FluentValidation.ValidationContext<T> context, TProperty value)
    {
        // A null or non-string value fails with the general message rather than throwing.
        if (value is not string s)
        {
            context.MessageFormatter.AppendArgument("ErrorMessage", ErrorMessage);
            return false;
        }
        // Checked before the whitespace test, which reads the first and last character and would
        // throw on an empty string.
        if (s.Length == 0)
        {
            // The property name is filled in here because the template only carries the
            // ErrorMessage argument.
            context.MessageFormatter.AppendArgument("ErrorMessage", EmptyErrorMessage.Replace("{PropertyName}", context.DisplayName));
            return false;
        }
        if (HasLeadingOrTrailingWhitespace(s))
        {
            context.MessageFormatter.AppendArgument("ErrorMessage", ErrorMessage);
            return false;
        }

        var isValid = !s.Any(item => _errorChars.Contains(item));
        if (isValid == false)
            context.MessageFormatter.AppendArgument("ErrorMessage", ErrorMessage);

        return isValid;
    }

    /// <summary>
    /// Only called with a non-empty string; " a.txt" and "a.txt " both fail.
    /// </summary>
    private static bool HasLeadingOrTrailingWhitespace(string content)
        => char.IsWhiteSpace(content[0]) || char.IsWhiteSpace(content[^1]);
}
