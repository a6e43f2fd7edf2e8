/*
 * Holds the observable state of one firmware detection: the version reported, whether a non-empty
 * one arrived, a stream of comparison results, and the state-change stream passed to the shared
 * base.
 */
using System;
using NorraVio.Infrastructure;

namespace NorraVio.Device.Connections.Usb.FirmwareDetect;

public class FirmwareDetectState : StateBase<FirmwareDetectStates>
{
    public FirmwareDetectState(string firmwareVersion, IObservable<bool> validFirmwareFound,
        IObservable<FirmwareDetectStates> changes) : base(changes)
    {
        FirmwareVersion = firmwareVersion;
        ValidFirmwareFound = validFirmwareFound;
    }

    public string FirmwareVersion { get; set; }
    public bool FirmwareDetected { get; set; }

    public IObservable<bool> ValidFirmwareFound { get; }
}
