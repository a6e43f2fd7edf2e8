/*
 * Operations on one controller and its channels: per-channel pause, resume, reset, script start,
 * custom script update, sync, and cell insert, tag change and removal, plus device-wide
 * temperature, name, shutdown, restart, disconnect and controller update with a root password.
 * Most operations return a bool task; pause, resume and UpdateControllerAsync return a plain Task.
 * State exposes the device's IDeviceState, and start and stop come from IStartStopAble.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using SollaRix.Server.Contract.Connections.Query;

namespace SollaRix.Server.Contract.Connections
{
    public interface IDeviceConnection : IStartStopAble
    {
        Task PauseChannelAsync(Guid channelId);
        Task ResumeChannelAsync(Guid channelId);
        Task<bool> ResetChannelAsync(Guid channelId, CancellationToken token);
        Task<bool> StartScriptOnChannelAsync(Guid channelId, string script, CancellationToken token);
        Task<bool> UpdateCustomScriptOnChannelAsync(Guid channelId, string customScript, CancellationToken token);
        Task<bool> ChangeNominalTemperatureAsync(decimal temperature);
        Task<bool> ChangeControllerNameAsync(string deviceAlias);
        Task<bool> ShutdownAsync(CancellationToken token);
        Task<bool> RestartAsync(CancellationToken token);
        Task<bool> ChannelSyncedAsync(Guid channelId);
        IDeviceState State { get; }
        Task<bool> InsertCellAsync(Guid channelId);
        Task<bool> ChangeCellTagAsync(Guid channelId, string cellTag);
        Task<bool> RemoveCellAsync(Guid channelId);
        Task<bool> DisconnectDeviceFromServerAsync();
        Task UpdateControllerAsync(Version targetVersion, string rootPassword, CancellationToken token);
        Task<bool> PerformUpdateControllerPasswordValidAsync(string rootPassword);
    }
}
