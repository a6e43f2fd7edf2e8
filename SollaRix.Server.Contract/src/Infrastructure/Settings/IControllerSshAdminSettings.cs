/*
 * SSH admin credentials for controllers; both values may be null.
 */
namespace SollaRix.Server.Contract.Infrastructure.Settings
{
    public interface IControllerSshAdminSettings
    {
        string? UserName { get; set; }
        string? Password { get; set; }
    }
}
