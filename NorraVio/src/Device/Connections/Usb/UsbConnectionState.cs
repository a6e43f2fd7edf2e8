/*
 * Tracks one USB connection's state and publishes it: each assignment to Current is pushed to a
 * BehaviorSubject, so StateChanges subscribers get the latest value when they subscribe and every
 * later assignment, repeats included. Until the first assignment they receive NoHardware.
 */
using System;
using System.Reactive.Subjects;
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Enums;

namespace NorraVio.Device.Connections.Usb;

public class UsbConnectionState : IDisposable
{
    private readonly BehaviorSubject<UsbConnectionStates> _stateChangeSubject = new(UsbConnectionStates.NoHardware);
    private UsbConnectionStates _current;

    public IObservable<UsbConnectionStates> StateChanges => _stateChangeSubject;

    public UsbConnectionState(ConnectionId id, string firmwareVersion, BoardTypeEnum boardType)
    {
        Id = id;
        FirmwareVersion = firmwareVersion;
        BoardType = boardType;
    }

    public UsbConnectionStates Current
    {
        get => _current;
        set
        {
            _current = value;
            _stateChangeSubject.OnNext(value);
        }
    }
    
    public ConnectionId Id { get; set; }
    public string FirmwareVersion { get; set; }
    public BoardTypeEnum BoardType { get; set; }
    public bool IsStarted { get; set; }
    public bool IsInitialized { get; set; }
    
    /// <summary>
    /// After this, assigning Current throws, since the disposed subject no longer accepts values.
    /// </summary>
    public void Dispose()
    {
        _stateChangeSubject.Dispose();
    }
}
