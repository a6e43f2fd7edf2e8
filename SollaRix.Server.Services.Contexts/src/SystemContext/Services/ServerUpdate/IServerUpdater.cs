/*
 * Service contract for checking, fetching and installing server updates and for reporting the
 * current and available versions as System.Version. Starting an update, checking online and
 * installing from a file take a root password string.
 */
using System;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.SystemContext.Services.ServerUpdate;

public interface IServerUpdater
{
    public Task StartAutomaticUpdateAsync(string rootPassword);
    public Task<Version> GetAvailableVersionAsync();
    public Task<bool> CheckOnlineForAvailableVersionAsync(string rootPassword);
    public Task<Version> GetCurrentVersionAsync();
    public Task InstallFromFileAsync(string file, string rootPassword);
    public Task<bool> IsRunningAsRootUserAsync();
}
