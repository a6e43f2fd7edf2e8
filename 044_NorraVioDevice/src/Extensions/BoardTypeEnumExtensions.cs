using NorraVio.Board.Enums;

namespace NorraVio.Device.Extensions;

public static class BoardTypeEnumExtensions
{
    /// <summary>
    /// Codes "0" to "2" all map to Midevio and "3" to Midevio3; any other string, including an empty one,
    /// gives None instead of throwing.
    /// </summary>
    public static BoardTypeEnum ToBoardTypeEnum(this String value) 
    {
        return value switch
        {
            "0" => BoardTypeEnum.Midevio,
            "1" => BoardTypeEnum.Midevio,
            "2" => BoardTypeEnum.Midevio,
            "3" => BoardTypeEnum.Midevio3,
            _ => BoardTypeEnum.None
        };
    }

}
