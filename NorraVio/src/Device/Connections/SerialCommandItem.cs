/*
 * Pairs one serial command string with a wait value and gives it value equality. Two items are
 * equal when both the command text and the wait value match, and the hash combines the same two
 * fields, so it agrees with equality.
 */
using System;

namespace NorraVio.Device.Connections;

public class SerialCommandItem
{
    public const int DefaultThreadSleep = 5;
    public SerialCommandItem(string command, int waitAfterCommand)
    {
        Command = command;
        WaitAfterCommand = waitAfterCommand;
    }

    public string Command { get; }
    public int WaitAfterCommand { get; }

    private bool Equals(SerialCommandItem other)
    {
        return Command == other.Command && WaitAfterCommand == other.WaitAfterCommand;
    }

    public override bool Equals(object? obj)
    {
        if (obj is null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // Requires the exact runtime type, so a subclass instance never equals a base instance
        // even when both fields match.
        return obj.GetType() == GetType() && Equals((SerialCommandItem)obj);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Command, WaitAfterCommand);
    }

    public static bool operator ==(SerialCommandItem? left, SerialCommandItem? right)
    {
        // The static object.Equals treats two nulls as equal and one null as unequal, then falls
        // back to the override above.
        return Equals(left, right);
    }

    public static bool operator !=(SerialCommandItem? left, SerialCommandItem? right)
    {
        return !Equals(left, right);
    }
}
