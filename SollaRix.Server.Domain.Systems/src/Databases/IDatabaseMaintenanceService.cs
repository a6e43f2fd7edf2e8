namespace SollaRix.Server.Domain.Systems.Databases;

/// <summary>
/// Runs database maintenance such as vacuum; the handlers are the interfaces it implements.
/// </summary>
public interface IDatabaseMaintenanceService;
