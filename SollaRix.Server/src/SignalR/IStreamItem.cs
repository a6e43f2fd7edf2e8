namespace SollaRix.Server.SignalR;

/// <summary>
/// What a measurement data stream sends: data chunks and the control messages around them.
/// </summary>
public interface IStreamItem;
