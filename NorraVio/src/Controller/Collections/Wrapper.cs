namespace NorraVio.Controller.Collections;

/// <summary>
/// The servers list as the SSDP property carries it: {"Servers": [...]}, the shape the servers read
/// back as their ConnectedServersDto.
/// </summary>
public sealed record Wrapper<T>(T Servers);
