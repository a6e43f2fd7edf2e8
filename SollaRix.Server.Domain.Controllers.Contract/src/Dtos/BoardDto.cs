namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

/// <summary>
/// Data object representing HoCServer firmware associated with a HoC board from the perspective of the frontend.
/// </summary>
/// <param name="Type">
/// The type of the HoC board, e.g. ChannelBoard or Mainboard.
/// </param>
/// <param name="Version">
/// The version of the board's firmware.
/// </param>
public record BoardDto(string Type, string Version, string Id, string SerialNumber)
{
    public bool IsChannelBoard()
    {
        // The match is ordinal and case-sensitive, so "channelboard" does not count as a channel
        // board.
        return Type == "ChannelBoard";
    }

    public bool IsMainBoard()
    {
        return Type == "Mainboard";
    }

    public string ToHumanReadable()
    {
        if (IsChannelBoard())
        {
            return "Channelboard";
        }
        
        if (IsMainBoard())
        {
            return "Mainboard";
        }

        // Unrecognized board types are shown exactly as stored.
        return Type;
    }
}
