/*
 * Carries a failed command's outcome as a required reason and reports whether its messages hold
 * errors or warnings.
 */
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.Utils.Common.Validation;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json.Serialization;

namespace SollaRix.Server.Utils.Common.CQRS
{
    public record ErrorCommandResultDto : ICommandResultDto
    {
        private readonly ReasonDto _reason;

        /// <summary>
        /// Both flags are recomputed on each read and left out of JSON, so only Reason is
        /// serialized. An empty message list makes both false.
        /// </summary>
        [JsonIgnore]
        public bool HasError => Reason.Messages.Any(item => item.Severity == ValidationErrorEnumeration.Error);

        [JsonIgnore]
        public bool HasWarning => Reason.Messages.Any(item => item.Severity == ValidationErrorEnumeration.Warning);

        public required ReasonDto Reason { get => _reason; init => _reason = value; }
    }
}
