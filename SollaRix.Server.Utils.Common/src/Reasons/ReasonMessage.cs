/*
 * Describes one immutable reason with its type, text, optional context and severity, which
 * defaults to Error. The factory methods fill in the type and context for field validation and for
 * custom reasons. An attached Exception is shown by ToString but is never serialized.
 */
using SollaRix.Server.Utils.Common.Validation;
using System.Text.Json.Serialization;

namespace SollaRix.Server.Utils.Common.Reasons
{
    public record ReasonMessage(string Type, string Message, string? ContextType = null, string? Context = null, ValidationErrorEnumeration Severity = ValidationErrorEnumeration.Error)
    {
        public const string TypeValidation = "Validation";

        [JsonIgnore]
        public Exception? Exception { get; init; }

        public static ReasonMessage Validation(string message, string fieldName, ValidationErrorEnumeration severity = ValidationErrorEnumeration.Error)
        {
            // ContextType is always "Field", and Context carries the field name.
            return new(TypeValidation, message, "Field", fieldName, severity);
        }

        public static ReasonMessage CreateCustomReason(string message, ValidationErrorEnumeration? severity = null)
        {
            // A null severity falls back to Error, the same as the constructor default. Context is
            // left unset.
            return new ReasonMessage("Custom", message, null, null, severity ?? ValidationErrorEnumeration.Error);
        }

        public override string ToString()
        {
            // Only the exception's message is printed, and Context is not part of this text.
            return $"{nameof(Severity)}: {Severity}, {nameof(Type)}: {Type}, {nameof(Message)}: {Message}, {nameof(ContextType)}: {ContextType}, {nameof(Exception)}: {Exception?.Message}";
        }
    }
}
