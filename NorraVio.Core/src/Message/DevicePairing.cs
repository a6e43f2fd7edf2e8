namespace NorraVio.Core.Message;

/// <summary>
/// Handed to a server that couples with the controller: the key it connects with from then on.
/// </summary>
public record DevicePairing(string Key);
