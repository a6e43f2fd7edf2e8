/*
 * Carries the current client version and its setup download URL.
 */
namespace SollaRix.Server.ClientUpdate;

public class ClientUpdateInfo
{
    public required string CurrentVersion { get; set; }
    public required string DownloadUrl { get; set; }
}
