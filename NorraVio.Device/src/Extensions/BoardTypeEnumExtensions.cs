using NorraVio.Board.Enums;

namespace NorraVio.Device.Extensions;

public static class BoardTypeEnumExtensions
{
    /// <summary>
    /// Codes "0" to "2" all map to Mainboard and "3" to ChannelBoard; any other string, including an empty one,
    /// gives NoHardware instead of throwing.
    /// </summary>
    public static BoardTypeEnum ToBoardTypeEnum(this String value) 
    {
        return value switch
        {
            "0" => BoardTypeEnum.Mainboard,
            "1" => BoardTypeEnum.Mainboard,
            "2" => BoardTypeEnum.Mainboard,
            "3" => BoardTypeEnum.ChannelBoard,
            _ => BoardTypeEnum.NoHardware
        };
    }

}
