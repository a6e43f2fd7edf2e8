/*
 * Init-only record for a unit of work keyed by a ScriptExecutionId, with optional type,
 * description and state text and a loosely typed context dictionary.
 */
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Scripts.Commands;
using SollaRix.Server.Utils.Common.Mapping;

namespace NorraVio.Device.Messages.Controllers
{
    public record WorkDto : IDto
    {
        [Key] public ScriptExecutionId Id { get; init; }
        public string? TaskType { get; init; }
        public string? Description { get; init; }
        public string? State { get; init; }
        public Dictionary<string, object>? Context { get; init; }
    }
}
