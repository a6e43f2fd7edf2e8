using System;
using System.Threading;
using System.Threading.Tasks;
using RenneTra.Shared.Data;

namespace RenneTra.Client;

/// <summary>
/// Used to open/close the Stream from and to an Mqtt-Broker
/// </summary>
public interface IStreamClient : IAsyncDisposable
{
    /// <summary>
    /// Observable for all StreamItems
    /// </summary>
    IObservable<StreamItem> StreamItemObservable { get; }

    /// <summary>
    /// Observable for example to display the current "staged" state 
    /// of the client
    /// </summary>
    IObservable<ClientStreamState> StreamStateObservable { get; }

    /// <summary>
    /// Observable for the connection state
    /// </summary>
    IObservable<ConnectionStateChanged> ConnectionStateObservable { get; }

    /// <summary>
    /// Starts the communication to the data-stream
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    Task StartAsync(CancellationToken token);

    /// <summary>
    /// Acknowledges an Item. 
    /// A Call to <see cref="AcknowledgeStreamItemAsync"/> will trigger the client to
    /// request more messages. Since the first request happens
    /// when <see cref="StartAsync"/> is called, a 
    /// <see cref="AcknowledgeStreamItemAsync"/> call must never proceed
    /// a <see cref="StreamItem"/>
    /// </summary>
    /// <param name="item"></param>
    Task AcknowledgeStreamItemAsync(StreamItem item);
}
