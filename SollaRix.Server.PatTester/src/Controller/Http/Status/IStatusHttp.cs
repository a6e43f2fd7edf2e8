using SollaRix.Server.Contract.Connections;

namespace SollaRix.Server.PatTester.Controller.Http.Status;

/// <summary>
/// Http status helper to request noVa devices status
/// </summary>
public interface IStatusHttp
{
    /// <summary>
    /// Request noVa device status directly
    /// </summary>
    Task<DeviceStatus> GetDeviceStatusAsync(Uri connectionUri, CancellationToken token);
}
