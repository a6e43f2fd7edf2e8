/*
 * Plain data holder: a settable Id plus three integers fixed at initialization.
 */
namespace NorraVio.Board.Messages;

public class EepromContent
{
    public string Id { get; set; }
    public int Va { get; init; }
    public int T { get; init; }
    public int V { get; init; }
}
