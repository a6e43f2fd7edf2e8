/*
 * Positional record describing one work item: id, task type, description, state as free text, and
 * a context dictionary that may be null.
 */
using NorraVio.Core.Message;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Messages.Messages;

public record WorkDto(
        ScriptExecutionId Id,
        string TaskType,
        string Description,
        string State,
        Dictionary<string, object>? Context);
