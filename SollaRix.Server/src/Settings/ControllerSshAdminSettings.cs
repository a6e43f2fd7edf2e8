/*
 * Holds an SSH admin user name and password, plus a ConfigSection constant with its section name.
 */
using SollaRix.Server.Contract.Infrastructure.Settings;

namespace SollaRix.Server.Settings;

public class ControllerSshAdminSettings : IControllerSshAdminSettings
{
    public const string ConfigSection = "ControllerSshAdmin";
    public string UserName { get; set; }
    public string Password { get; set; }
}
