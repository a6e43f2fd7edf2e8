/*
 * Pairs one serial command string with a wait value and gives the pair value equality, so two
 * items with the same text and wait compare and hash alike.
 */
namespace NorraVio.Hardware.Commands;

public class SerialCommandItem(string command, int waitAfterCommand)
{
    public string  Command { get; } = command;
    public int WaitAfterCommand { get; } = waitAfterCommand;

    /// <summary>
    /// The wait SerialCommandSequence uses whenever a caller gives no explicit value.
    /// </summary>
    public const        int DefaultThreadSleep = 5;

    private bool Equals(SerialCommandItem other)
    {
        return Command == other.Command && WaitAfterCommand == other.WaitAfterCommand;
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj))
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        // An exact type check, so an instance of a derived type never equals a base instance, even
        // when both fields match.
        if (obj.GetType() != this.GetType())
            return false;
        return Equals((SerialCommandItem)obj);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Command, WaitAfterCommand);
    }

    public static bool operator ==(SerialCommandItem left, SerialCommandItem right) => Equals(left, right);

    public static bool operator !=(SerialCommandItem left, SerialCommandItem right) => !Equals(left, right);
}
