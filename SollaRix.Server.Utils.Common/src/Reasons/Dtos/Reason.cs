/*
 * Holds a serializable list of reason messages. HasErrors and the debugger text are both worked
 * out from Messages on each access and are left out of JSON, so only Messages round-trips.
 */
using SollaRix.Server.Utils.Common.Validation;
using System.Diagnostics;
using System.Text.Json.Serialization;

namespace SollaRix.Server.Utils.Common.Reasons.Dtos
{
    [DebuggerDisplay("{" + $"{nameof(DebuggerDisplay)},nq" + "}")]
    public record ReasonDto
    {
        public ReasonMessagesDto[] Messages { get; set; } = [];

        [JsonIgnore]
        public bool HasErrors
        {
            get
            {
                // True as soon as one message has Error severity; an empty array gives false, and
                // messages of any other severity do not count.
                return Messages.Any(x => x.Severity == ValidationErrorEnumeration.Error);
            }
        }

        [JsonIgnore]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string DebuggerDisplay => string.Join(" | ", this.Messages.Select(m => m.Message));
    }

    public record ReasonMessagesDto
    {
        public string? Type { get; set; }

        public string? Message { get; set; }

        public string? Context { get; set; }

        public string? ContextType { get; set; }

        public ValidationErrorEnumeration Severity { get; set; }
    }
}
