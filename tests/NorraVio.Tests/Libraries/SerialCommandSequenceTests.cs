/*
 * Checks how a script is framed for the serial link: a receive command first, then the script
 * split into blocks, then a closing line that holds the end-of-text control character.
 */
using NorraVio.Hardware.Commands;

namespace NorraVio.Tests.Libraries;

public class SerialCommandSequenceTests
{
    [Fact]
    public void Script_is_sent_between_receive_command_and_end_of_text_in_whole_blocks()
    {
        const string script = "function f()\n  return 1\nend\nprint(f())";

        var items = SerialCommandSequence.CreateExecuteScript(script).Items.Select(i => i.Command).ToList();

        Assert.Equal(SerialCommandSequence.ReceiveScriptTemplate, items[0]);
        Assert.Equal("\n\u0003\n", items[^1]);
        Assert.Equal(script, string.Concat(items.Skip(1).SkipLast(1)).TrimEnd('\n'));
        // The first block ends at a line end, right after the function's closing end.
        Assert.Equal("function f()\n  return 1\nend\n", items[1]);
    }
}
