/*
 * Carries the result of a command that acted on one entity. It holds the entity's identifier and
 * an optional reason whose messages may include warnings.
 */
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.Utils.Common.Validation;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json.Serialization;

namespace SollaRix.Server.Utils.Common.CQRS
{
    public record EntityCommandResultDto : ICommandResultDto
    {
        private readonly Guid _entityId;
        private readonly ReasonDto? _reason;

        /// <summary>
        /// Assigning Guid.Empty throws ArgumentException. Leaving EntityId unset keeps the default
        /// empty Guid.
        /// </summary>
        public Guid EntityId { get => _entityId; init => _entityId= value == Guid.Empty ? throw new ArgumentException("EntityId must not be empty.", paramName: nameof(value)) : value; }

        /// <summary>
        /// With no reason, the null-conditional yields null, which is not equal to true, so the
        /// result is false.
        /// </summary>
        [JsonIgnore]
        public bool HasWarning => Reason?.Messages.Any(item => item.Severity == ValidationErrorEnumeration.Warning) == true;

        public ReasonDto? Reason { get => _reason; init => _reason = value; }
    }
}
