/*
 * Holds the server admin password, which may be null.
 */
namespace SollaRix.Server.Contract.Infrastructure.Settings;

public interface IServerAdminSettings
{
    string? Password { get; set; }
}
