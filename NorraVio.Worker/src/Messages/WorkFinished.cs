/*
 * Memberless record; instances of exactly this type always compare equal by value.
 */
using NorraVio.Core.Message;

namespace NorraVio.Worker.Messages;

public record WorkFinished;
