/*
 * Reports the server, client and controller target version numbers.
 */
namespace SollaRix.Server.Utils.Server.Versions;

public interface IVersionNumbers
{
    Version GetServerVersionNumber();
    Version GetClientVersionNumber();
    Version GetControllerTargetVersionNumber();
} 
