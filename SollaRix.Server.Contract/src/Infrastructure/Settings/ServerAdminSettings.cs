/*
 * Admin password setting, with ConfigSection naming the "ServerAdmin" configuration section.
 */
namespace SollaRix.Server.Contract.Infrastructure.Settings;

public class ServerAdminSettings : IServerAdminSettings
{
    public const string ConfigSection = "ServerAdmin";
    public string Password { get; set; }
}
