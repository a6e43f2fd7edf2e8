/*
 * Admin user name and password, settable only during object initialization.
 */
namespace SollaRix.Server.Domain.Systems.Contract.Settings;

public interface IServerAdminSettings
{
    string User { get; init; }

    string Password { get; init; }
}
