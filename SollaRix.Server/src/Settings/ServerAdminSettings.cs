using SollaRix.Server.Utils.Server.Configuration;

namespace SollaRix.Server.Settings;

/// <summary>
/// Bound from the "ServerAdmin" section; serves the interface of both server generations.
/// </summary>
[ConfigurationSection(Contract.Infrastructure.Settings.ServerAdminSettings.ConfigSection)]
public class ServerAdminSettings : Contract.Infrastructure.Settings.IServerAdminSettings, Domain.Systems.Contract.Settings.IServerAdminSettings
{
    public string User { get; init; } = string.Empty;
    public string Password { get; set; } = string.Empty;

    string Domain.Systems.Contract.Settings.IServerAdminSettings.Password
    {
        get => Password;
        init => Password = value;
    }
}
