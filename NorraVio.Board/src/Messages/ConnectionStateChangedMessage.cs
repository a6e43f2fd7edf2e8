/*
 * Carries one BoardConnectionStates value and, unlike the board messages, no channel tag.
 */
namespace NorraVio.Board.Messages;

public sealed record ConnectionStateChangedMessage(BoardConnectionStates State);
