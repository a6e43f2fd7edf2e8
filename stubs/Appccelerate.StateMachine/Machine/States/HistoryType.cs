// Stand-in for Appccelerate.StateMachine (not served).
namespace Appccelerate.StateMachine.Machine.States;

/// <summary>
/// What a super state enters when it is entered again: its initial sub state (None), the sub state
/// last active directly below it (Shallow), or the innermost state last active below it (Deep).
/// </summary>
public enum HistoryType
{
    None,
    Shallow,
    Deep
}
