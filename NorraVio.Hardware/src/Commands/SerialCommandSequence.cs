/*
 * Builds ordered lists of serial command items, mostly text lines that wrap ec.* calls. Chainable
 * Add methods append items and return the same instance, and each static Create factory starts a
 * fresh sequence and calls the matching Add. Every item gets the default wait unless AddCommand is
 * given another value. Sequences compare and hash by their items in order. Each sequence also
 * carries a TaskCompletionSource that this class never completes.
 */
using NorraVio.Core.Extensions;

namespace NorraVio.Hardware.Commands;

public class SerialCommandSequence
{
    /// <summary>
    /// Order matters here: equality, hashing and ToString all follow list order.
    /// </summary>
    public List<SerialCommandItem> Items { get; }                       = [];
    /// <summary>
    /// Left for whoever processes the sequence to complete; it plays no part in equality or
    /// hashing.
    /// </summary>
    public TaskCompletionSource TaskCompletionSource { get; } = new ();
    /// <summary>
    /// Most templates start and end with a newline. Those with {0} are filled by string.Format,
    /// which inserts the argument exactly as given.
    /// </summary>
    public const string                   PrintTestCellInfoJsonTemplate     = "\nec.PrintTestCellInfoJSON() \n";
    public const string                   PrintHardwareInfoJsonTemplate     = "\nec.PrintHardwareInfoJson() \n";
    public const string                   EepromWriteTemplate               = "\nec.EEPROM_WriteTag(\"{0}\") \n"            ;
    public const string                   EepromWriteCalibrationTemplate    = "\nec.EEPROM_WriteCal(\"{0}\") \n"            ;
    public const string                   SetDisplayDeviceIpTemplate        = "\nec.SetDisplayDeviceIP(\"{0}\") \n"         ;
    public const string                   SetDisplayDeviceAliasTemplate     = "\nec.SetDisplayDeviceAlias(\"{0}\") \n"      ;
    /// <summary>
    /// The value is formatted with the invariant culture, so 21.5 is always written "21.5".
    /// </summary>
    public const string                   SetTemperatureTemplate            = "\nec.SetTemperature({0}) \n"                ;
    public const string                   AllocateScriptMemoryTemplate      = "\nec.AllocateScriptMem({0}) \n"             ;
    /// <summary>
    /// ReceiveScript begins a script transfer in AddExecuteScript. Unlike most templates, it has no
    /// leading newline.
    /// </summary>
    public const string                   ReceiveScriptTemplate             = "ec.ReceiveScript() \n"                      ;
    public const string                   ExecuteScriptTemplate             = "ec.ExecuteScript() \n"                      ;
    /// <summary>
    /// AddExecuteScript fills {0} with an empty string and {1} with char 3, so the terminator it
    /// sends is a newline, char 3, then a newline.
    /// </summary>
    public const string                   TransferScriptTemplate            = "{0}\n{1}\n"                             ;
    public const string                   HeartbeatTemplate                 = "\nec.print(\"2\",\"Heartbeat\") \n"        ;
    /// <summary>
    /// The first ec.print argument is "2" here and "1" in the warning template; CreateLogCommand
    /// picks between them.
    /// </summary>
    public const string                   LogTemplateInfo                   = "\nec.print(\"2\",\"{0}\") \n"               ;
    public const string                   LogTemplateWarning                = "\nec.print(\"1\",\"{0}\") \n"               ;

    protected bool Equals(SerialCommandSequence? other)
    {
        return Items.Equals(other.Items);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // Matching the exact type keeps equality symmetric across derived types.
        if (obj.GetType() != this.GetType()) return false;
        var other = (SerialCommandSequence)obj;
        // Compares items one by one in order using SerialCommandItem equality. Two separately
        // built sequences with the same commands and waits are therefore equal.
        return Items.SequenceEqual(other.Items);
    }

    public override int GetHashCode()
    {
        // Adds each item's hash in order, in line with the ordered comparison in Equals. An empty
        // sequence still yields a fixed hash.
        var hash = new HashCode();
        foreach (var item in Items)
        {
            hash.Add(item);
        }

        return hash.ToHashCode();
    }

    /// <summary>
    /// The static object.Equals returns true for two nulls and false when only one side is null;
    /// otherwise it calls the override above.
    /// </summary>
    public static bool operator ==(SerialCommandSequence left, SerialCommandSequence right)
    {
        return Equals(left, right);
    }

    public static bool operator !=(SerialCommandSequence left, SerialCommandSequence right)
    {
        return !Equals(left, right);
    }

    /// <summary>
    /// A null sleep falls back to DefaultThreadSleep, while an explicit 0 is kept. Returning this
    /// allows chaining, e.g. Create().AddHeartbeat().AddPrintCellInfo().
    /// </summary>
    public SerialCommandSequence AddCommand(string command, int? sleep = null)
    {
        Items.Add(new SerialCommandItem(command, sleep ?? SerialCommandItem.DefaultThreadSleep));
        return this;
    }

    public static SerialCommandSequence Create() => new SerialCommandSequence();

    public static SerialCommandSequence CreateRaw(string command)
    {
        // The collection initializer adds to the get-only Items list. The command is stored
        // exactly as given, with no newline appended.
        return new SerialCommandSequence
               {
                   Items =
                   {
                       new SerialCommandItem(command, SerialCommandItem.DefaultThreadSleep)
                   }
               };
    }

    public static SerialCommandSequence CreateOneLineCommand(string command)
    {
        var sequence = new SerialCommandSequence();
        sequence.AddOneLineCommand(command);
        return sequence;
    }

    public static SerialCommandSequence CreateHiddenOneLineCommand(string command)
    {
        var sequence = new SerialCommandSequence();
        // The --[[nolog]] prefix is a Lua block comment that opens and closes on the same line, so
        // the command after it still runs.
        sequence.AddOneLineCommand($"--[[nolog]] {command}");
        return sequence;
    }

    public SerialCommandSequence AddOneLineCommand(string command)
    {
        // Appends one newline, e.g. "x=1" becomes "x=1\n", and uses the default wait.
        Items.Add(new SerialCommandItem($"{command}\n", SerialCommandItem.DefaultThreadSleep));
        return this;
    }

    public static SerialCommandSequence CreateWriteEeprom(string content)
    {
        var sequence = new SerialCommandSequence();
        sequence.AddWriteEeprom(content);
        return sequence;
    }

    public SerialCommandSequence AddWriteEeprom(string content)
    {
        // The content lands inside double quotes in the call, e.g. abc gives
        // ec.EEPROM_WriteTag("abc") between newlines.
        AddCommand(string.Format(EepromWriteTemplate, content));
        return this;
    }

    public static SerialCommandSequence CreateWriteEepromCalibration(string content)
    {
        var sequence = new SerialCommandSequence();
        sequence.AddWriteEepromCalibration(content);
        return sequence;
    }

    public SerialCommandSequence AddWriteEepromCalibration(string content)
    {
        AddCommand(string.Format(EepromWriteCalibrationTemplate, content));
        return this;
    }

    public static SerialCommandSequence CreatePrintHardwareInfo()
    {
        var sequence = new SerialCommandSequence();
        sequence.AddPrintHardwareInfo();
        return sequence;
    }

    public SerialCommandSequence AddPrintHardwareInfo()
    {
        AddCommand(PrintHardwareInfoJsonTemplate);
        return this;
    }

    public static SerialCommandSequence CreatePrintCellInfo()
    {
        var sequence = new SerialCommandSequence();
        sequence.AddPrintCellInfo();
        return sequence;
    }

    public SerialCommandSequence AddPrintCellInfo()
    {
        AddCommand(PrintTestCellInfoJsonTemplate);
        return this;
    }

    public static SerialCommandSequence CreateSetDisplayDeviceIp(string ip)
    {
        var sequence = new SerialCommandSequence();
        sequence.AddSetDisplayDeviceIp(ip);
        return sequence;
    }

    public SerialCommandSequence AddSetDisplayDeviceIp(string ip)
    {
        var command = string.Format(SetDisplayDeviceIpTemplate, ip);
        AddCommand(command);
        return this;
    }

    public static SerialCommandSequence CreateSetDisplayDeviceAlias(string alias)
    {
        var sequence = new SerialCommandSequence();
        sequence.AddSetDisplayDeviceAlias(alias);
        return sequence;
    }

    public SerialCommandSequence AddSetDisplayDeviceAlias(string alias)
    {
        AddCommand(string.Format(SetDisplayDeviceAliasTemplate, alias));
        return this;
    }

    public static SerialCommandSequence CreateSetTemperature(double temperature)
    {
        var sequence = new SerialCommandSequence();
        sequence.AddSetTemperature(temperature);
        return sequence;
    }

    public SerialCommandSequence AddSetTemperature(double temperature)
    {
        // With a comma-decimal culture, 21.5 would be written 21,5, which the call would read as
        // two arguments.
        AddCommand(string.Format(System.Globalization.CultureInfo.InvariantCulture, SetTemperatureTemplate, temperature));
        return this;
    }

    public static SerialCommandSequence CreateExecuteScript(string script)
    {
        var sequence = new SerialCommandSequence();
        sequence.AddExecuteScript(script);
        return sequence;
    }

    public SerialCommandSequence AddExecuteScript(string script)
    {
        // The order is fixed: ReceiveScript first, then the body chunks, then the terminator.
        // AddCommand returns this, so sequence is this same instance.
        var sequence = AddCommand(ReceiveScriptTemplate);

        // SplitLuaByEnd comes from NorraVio.Core.Extensions; each chunk it returns becomes its own
        // item with the default wait.
        foreach (var scriptPart in script.SplitLuaByEnd())
        {
            sequence.AddCommand(scriptPart, SerialCommandItem.DefaultThreadSleep);
        }

        // ExecuteScriptTemplate is never added here, so this method only transfers the script.
        sequence.AddCommand(string.Format(TransferScriptTemplate, "", (char)3));
        return this;
    }

    public static SerialCommandSequence CreateTest(string data)
    {
        var sequence = new SerialCommandSequence();
        sequence.AddTest(data);
        return sequence;
    }

    public SerialCommandSequence AddTest(string data)
    {
        // Data is added unchanged, with no newline appended.
        AddCommand(data);
        return this;
    }

    public static SerialCommandSequence CreateHeartbeat()
    {
        var sequence = new SerialCommandSequence();
        sequence.AddHeartbeat();
        return sequence;
    }

    public SerialCommandSequence AddHeartbeat()
    {
        AddCommand(HeartbeatTemplate);
        return this;
    }

    /// <summary>
    /// The first item runs a loop of counter ec.write calls, then one print item follows per index
    /// from 0 to counter-1. For example, counter 3 gives four items: the loop line, print(0),
    /// print(1) and print(2). A counter of zero or less gives only the loop line.
    /// </summary>
    public static SerialCommandSequence CreateTest(int counter)
    {
        var sequence = new SerialCommandSequence();
        sequence.AddCommand($"for i=1,{counter} do ec.write(i,i,i) end\n");

        for (var index = 0; index < counter; index++)
        {
            sequence.AddCommand($"print({index})\n");
        }

        return sequence;
    }

    public override string ToString()
    {
        // Commands longer than 50 characters are cut to their first 30, while those of 31 to 50
        // characters stay whole. NewLine replacement runs on the joined text.
        return string.Join(", ", this.Items.Select(x => x.Command.Length > 50 ? x.Command[..30] : x.Command)).Replace(Environment.NewLine, " ");
    }

    /// <summary>
    /// Returns formatted text rather than a sequence. isWarning selects the "1" template and false
    /// selects "2", with the message placed inside quotes as given.
    /// </summary>
    public static string CreateLogCommand(string message, bool isWarning)
    {
        return isWarning
            ? string.Format(LogTemplateWarning, message)
            : string.Format(LogTemplateInfo   , message);
    }
}
