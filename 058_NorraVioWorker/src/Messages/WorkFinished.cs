using NorraVio.Core.Message;
using NorraVio.Core.Message.Attributes;
using NorraVio.Worker.Models;

namespace NorraVio.Worker.Messages;

/// <summary>
/// Sent when a job has finished; carries no data, so instances differ only by reference.
/// </summary>
public record WorkFinished;
