namespace NorraVio.Device.Messages.Messages;

/// <summary>
/// One channel as the controller reports it: board, cell, state, running work, traffic and the
/// latest readings.
/// </summary>
public record ChannelDto
{
	public Guid Id { get; set; }
	public string? Name { get; set; }
	public FirmwareDto? Firmware { get; set; }
	public CellDto? Cell { get; set; }
	public TemperatureControllerInChannelStateDto? TemperatureController { get; set; }
	public BoardDto? Board { get; set; }
	public BoardConnectionStatesDto State { get; set; }
	public string? StateDescription { get; set; }
	public WorkDto[] Work { get; set; } = [];
	public long RxSum { get; set; }
	public double RxAvg { get; set; }
	public long TxSum { get; set; }
	public double TxAvg { get; set; }
	public MultiMeterStateDto? MultiMeter { get; set; }
	public ChannelErrorStateDto? ChannelErrorState { get; set; }
}
