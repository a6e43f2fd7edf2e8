using System.Text;

namespace NorraVio.Core.Settings;

/// <summary>
/// The text encoding of the serial protocol between the daemon and the boards.
/// </summary>
public static class BoardEncoding
{
    public static Encoding Encoding { get; } = Encoding.Latin1;
}
