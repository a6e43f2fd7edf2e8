using SollaRix.Server.Utils.Common.Mapping;

namespace NorraVio.Device.Messages.Controllers;

/// <summary>
/// One channel of a controller as the controller reports it.
/// </summary>
public record ChannelDto
{
    [Key] public Guid Id { get; set; }
    public string? Name { get; set; }
    public FirmwareDto? Firmware { get; set; }
    public CellDto? Cell { get; set; }
    public TemperatureControllerInChannelStateDto? TemperatureController { get; set; }
    public BoardDto? Board { get; set; }
    public BoardConnectionStatesDto State { get; set; }
    public string? StateDescription { get; set; }
    public WorkDto[] Work { get; set; } = [];
    public long RxSum { get; set; }
    public long TxSum { get; set; }
    public double RxAvg { get; set; }
    public double TxAvg { get; set; }
    public MultiMeterStateDto? MultiMeter { get; set; }
    public ChannelErrorStateDto? ChannelErrorState { get; set; }
}

/// <summary>
/// The cell in a channel's slot; variant and type come from its EEPROM.
/// </summary>
public record CellDto(bool HasPatButton, string? CellTag, int? CellVariant, int? CellType);

/// <summary>
/// The board behind a channel; Type is the board type's name, e.g. "ChannelBoard".
/// </summary>
public record BoardDto(string Type, string Version, string Id, string SerialNumber);
