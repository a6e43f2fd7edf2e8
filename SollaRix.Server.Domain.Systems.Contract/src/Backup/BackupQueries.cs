using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Backup;

/// <summary>
/// Restores the database from a backup file; runs as a background job.
/// </summary>
[EntityInformation(Name = "Database")]
public class RestoreDatabaseCommand : BaseCommand
{
    public string FilePath { get; init; } = string.Empty;

    public string RootPassword { get; init; } = string.Empty;
}

/// <summary>
/// Drives and mounts a backup may be written to.
/// </summary>
[EntityInformation(Name = "Database")]
public record GetPossibleBackupDirectories : ISingleQuery<PotentialBackupLocations>
{
    public string RootPassword { get; init; } = string.Empty;
}

public record PotentialBackupLocations(PotentialBackupLocation[] Locations) : IServerDto;

/// <summary>
/// Free and Total are in bytes.
/// </summary>
public record PotentialBackupLocation(string Path, string HardwareName, long Free, long Total);

/// <summary>
/// The backup files (*.el-bak) in a directory.
/// </summary>
[EntityInformation(Name = "Database")]
public record GetBackupFiles : ISingleQuery<BackupFiles>
{
    public string? DirectoryPath { get; init; }

    public string RootPassword { get; init; } = string.Empty;
}

public record BackupFiles(BackupFile[] Files) : IServerDto;

/// <summary>
/// Size is in bytes.
/// </summary>
public record BackupFile(string FullName, long Size);

/// <summary>
/// A backup file to download; only files under a possible backup location are served.
/// </summary>
[EntityInformation(Name = "Database")]
public record DownloadBackupFile(string FilePath) : IFileQuery;
