/*
 * Contract for checking disk space before vacuuming, through either a transaction factory or a
 * shared transaction.
 */
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Systems.Databases;

public interface IDatabaseMaintenanceHelper
{
    Task CheckSpaceAndVacuumAsync(ITransactionFactory transactionFactory);
    string CheckDiskSpaceForVacuumFull(ISharedTransaction transaction);
}
