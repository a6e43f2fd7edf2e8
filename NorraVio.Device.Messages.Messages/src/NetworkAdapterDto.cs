namespace NorraVio.Device.Messages.Messages;

/// <summary>
/// One network adapter of the controller; Addresses hold "address (mask)" texts.
/// </summary>
public record NetworkAdapterDto
{
	public required string Name { get; init; }
	public required ushort Number { get; init; }
	public required long Speed { get; init; }
	public required string[] Addresses { get; init; }
	public required string DhcpServer { get; init; }
	public required string[] DnsList { get; init; }
	public required string[] GateWays { get; init; }
	public required string MacAddress { get; init; }
	public required string Type { get; init; }
}
