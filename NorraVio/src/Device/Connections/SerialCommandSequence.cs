/*
 * Builds ordered lists of text commands for a serial device, each item pairing a command string
 * with a wait time. Static Create methods start a new sequence and instance Add methods append to
 * it, most by adding a template that starts and ends with a newline. HardwareCommunication queues
 * a whole sequence through WriteCommandAsync. Its listener then writes each item's Command as
 * ASCII, in order, and waits the item's WaitAfterCommand before the next one. Equality and hashing
 * follow the items in their order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NorraVio.Device.Connections
{
    /// <summary>
    /// Fluent builder: every Add method appends and returns this, and Items keeps the order the
    /// commands were added in.
    /// </summary>
    public class SerialCommandSequence
    {
        protected bool Equals(SerialCommandSequence other)
        {
            return Items.Equals(other.Items);
        }

        /// <summary>
        /// A derived-type instance never equals a base-type one, because the runtime types must
        /// match exactly before any items are compared.
        /// </summary>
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

            if (obj.GetType() != GetType())
            {
                return false;
            }

            var other = (SerialCommandSequence)obj;
            // Compares item by item using SerialCommandItem equality, so same commands in a
            // different order are not equal.
            return Items.SequenceEqual(other.Items);
        }

        /// <summary>
        /// Folds each item's hash in list order, like the ordered comparison in Equals. Items can
        /// still be appended to, so the hash of a sequence changes when a command is added after it
        /// was hashed. An empty sequence gets the hash of no added values.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            foreach (var item in Items)
            {
                hash.Add(item);
            }

            return hash.ToHashCode();
        }

        /// <summary>
        /// The two-argument Equals here is object.Equals: two nulls are equal, one null is not, and
        /// otherwise the Equals override decides.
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
        /// The list is exposed directly and can be changed by callers. Create(string) appends to it
        /// without going through AddCommand, and WriteDataAsync in HardwareCommunication walks it
        /// in order.
        /// </summary>
        public List<SerialCommandItem> Items { get; } = new();

        /// <summary>
        /// Every Add method ends up here, so every item built in this class gets
        /// SerialCommandItem.DefaultThreadSleep as its wait. No method here sets a different wait.
        /// </summary>
        public SerialCommandSequence AddCommand(string command)
        {
            Items.Add(new SerialCommandItem(command, SerialCommandItem.DefaultThreadSleep));
            return this;
        }

        public const string PrintTestCellInfoJsonTemplate = "\nec.PrintTestCellInfoJSON() \n";

        public static SerialCommandSequence Create()
        {
            return new SerialCommandSequence();
        }

        /// <summary>
        /// Builds the item directly, with the same result as Create().AddCommand(command).
        /// </summary>
        public static SerialCommandSequence Create(string command)
        {
            var sequence = new SerialCommandSequence();
            sequence.Items.Add(new SerialCommandItem(command, SerialCommandItem.DefaultThreadSleep));
            return sequence;
        }

        public const string PrintHardwareInfoJsonTemplate = "\nec.PrintHardwareInfoJson() \n";

        /// <summary>
        /// Content is placed verbatim between double quotes and is not escaped. A quote inside it
        /// changes the command text.
        /// </summary>
        public const string EepromWriteTemplate = "\nec.EEPROM_Write(\"{0}\") \n";

        public static SerialCommandSequence CreateWriteEeprom(string content)
        {
            var sequence = new SerialCommandSequence();
            sequence.AddWriteEeprom(content);
            return sequence;
        }

        public SerialCommandSequence AddWriteEeprom(string content)
        {
            // For example, content abc yields \nec.EEPROM_Write("abc") \n as a single item.
            AddCommand(string.Format(EepromWriteTemplate, content));
            return this;
        }

        public const string EepromWriteCalibrationTemplate = "\nec.EEPROM_WriteCal(\"{0}\") \n";

        public static SerialCommandSequence CreateWriteEepromCalibration(string content)
        {
            var sequence = new SerialCommandSequence();
            sequence.AddWriteEepromCalibration(content);
            return sequence;
        }

        public SerialCommandSequence AddWriteEepromCalibration(string content)
        {
            // Works the same as AddWriteEeprom but uses the calibration template, and its content
            // is likewise placed between quotes without escaping.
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

        public const string SetDisplayDeviceIpTemplate = "\nec.SetDisplayDeviceIP(\"{0}\") \n";

        public static SerialCommandSequence CreateSetDisplayDeviceIp(string ip)
        {
            var sequence = new SerialCommandSequence();
            sequence.AddSetDisplayDeviceIp(ip);
            return sequence;
        }

        public SerialCommandSequence AddSetDisplayDeviceIp(string ip)
        {
            // The ip string is inserted as given, and nothing here checks its format.
            var command = string.Format(SetDisplayDeviceIpTemplate, ip);
            AddCommand(command);
            return this;
        }

        public const string SetDisplayDeviceAliasTemplate = "\nec.SetDisplayDeviceAlias(\"{0}\") \n";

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

        /// <summary>
        /// The value is placed without quotes, unlike the string templates.
        /// </summary>
        public const string SetTemperatureTemplate = "\nec.SetTemperature({0}) \n";

        public static SerialCommandSequence CreateSetTemperature(decimal temperature)
        {
            var sequence = new SerialCommandSequence();
            sequence.AddSetTemperature(temperature);
            return sequence;
        }

        /// <summary>
        /// string.Format uses the invariant culture, so 21.5 is always sent as "21.5".
        /// </summary>
        public SerialCommandSequence AddSetTemperature(decimal temperature)
        {
            // A decimal keeps its scale when formatted, so 21.50m is sent as 21.50, not 21.5.
            AddCommand(string.Format(CultureInfo.InvariantCulture, SetTemperatureTemplate, temperature));
            return this;
        }

        /// <summary>
        /// Unlike the other command templates, this one has no leading newline.
        /// </summary>
        public const string ReceiveScriptTemplate = "ec.ReceiveScript() \n";

        /// <summary>
        /// For the script x=1 this gives x=1, a newline, U+0003 and a final newline. A script that
        /// already ends in a newline leaves an empty line before U+0003.
        /// </summary>
        public const string TransferScriptTemplate = "{0}\n{1}\n";

        public static SerialCommandSequence CreateExecuteScript(string script)
        {
            var sequence = new SerialCommandSequence();
            sequence.AddExecuteScript(script);
            return sequence;
        }

        /// <summary>
        /// Adds two commands: ReceiveScript, then the script followed by U+0003 (end of text) on
        /// its own line to close it.
        /// </summary>
        public SerialCommandSequence AddExecuteScript(string script)
        {
            AddCommand(ReceiveScriptTemplate)
                .AddCommand(string.Format(TransferScriptTemplate, script, '\u0003'));
            return this;
        }

        public static SerialCommandSequence CreateTest(string data)
        {
            var sequence = new SerialCommandSequence();
            sequence.AddTest(data);
            return sequence;
        }

        /// <summary>
        /// Data is sent as given, with no newline appended.
        /// </summary>
        public SerialCommandSequence AddTest(string data)
        {
            AddCommand(data);
            return this;
        }
        
        public const string HeartbeatTemplate = "\nec.print(\"2\",\"Heartbeat\") \n";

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
        /// Adds one loop command, then one print per index. A counter of 3 gives four items: the
        /// loop, print(0), print(1) and print(2). Zero or less gives only the loop.
        /// </summary>
        public static SerialCommandSequence CreateTest(int counter)
        {
            var sequence = new SerialCommandSequence();
            // The counter is written into the loop text as a number, so 3 gives for i=1,3 do
            // ec.write(i,i,i) end followed by a newline.
            sequence.AddCommand($"for i=1,{counter} do ec.write(i,i,i) end\n");
            
            // The prints count from 0 to counter minus one, while the loop text runs from 1 to
            // counter.
            for (var i = 0; i < counter; i++)
            {
                sequence.AddCommand($"print({i})\n");
            }
            

            return sequence;
        }

        /// <summary>
        /// Environment.NewLine is \n on Linux and \r\n on Windows, so on Windows the bare \n in
        /// these templates stays in the output. A 60-character command shows only its first 30
        /// characters, while one of exactly 50 is shown whole.
        /// </summary>
        public override string ToString()
        {
            // Commands longer than 50 characters are cut to their first 30, and
            // Environment.NewLine is replaced with spaces.
            return string.Join(", ", Items.Select(x => x.Command.Length > 50 ? x.Command.Substring(0, 30) : x.Command)).Replace(Environment.NewLine," ");
        }
    }
}
