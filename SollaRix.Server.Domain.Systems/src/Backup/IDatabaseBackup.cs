namespace SollaRix.Server.Domain.Systems.Backup;

/// <summary>
/// Backs up and restores the database; the handlers are the interfaces it implements.
/// </summary>
public interface IDatabaseBackup;
