using System.Text.Json.Serialization;
using SollaRix.Server.Utils.Common.Validation;

namespace SollaRix.Server.Utils.Common.Reasons;

/// <summary>
/// The messages explaining an outcome, in the order they were added; errors, warnings and infos
/// travel together and the severity of each message decides what it means.
/// </summary>
public record Reason(params ReasonMessage[] Messages)
{
    /// <summary>
    /// Only messages with Error severity count.
    /// </summary>
    [JsonIgnore]
    public bool HasErrors => Messages.Any(m => m.Severity == ValidationErrorEnumeration.Error);

    /// <summary>
    /// One line per message: severity, message and, where set, the context it refers to.
    /// </summary>
    public string GetReasonOverview()
    {
        return string.Join(Environment.NewLine, Messages.Select(m =>
            m.Context is null ? $"{m.Severity}: {m.Message}" : $"{m.Severity}: {m.Message} ({m.ContextType} {m.Context})"));
    }

    public override string ToString() => string.Join(", ", Messages.Select(m => m.Message));
}
