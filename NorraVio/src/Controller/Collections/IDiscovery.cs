/*
 * Contract for SSDP discovery. It exposes the found root devices and a started flag, with start,
 * stop and restart controls, and is disposable.
 */
using NorraVio.Settings;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Rssdp;
using System.Diagnostics.CodeAnalysis;
using NorraVio.Tools;

namespace NorraVio.Controller.Collections;

public interface IDiscovery : IDisposable
{
    IList<SsdpRootDevice> RootDevices { get; }

    bool IsDiscoveryStarted { get; }
    Task StartAsync();
    void Stop();
    Task RestartAsync();
}
