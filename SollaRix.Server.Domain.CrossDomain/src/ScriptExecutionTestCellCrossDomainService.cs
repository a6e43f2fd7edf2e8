/*
 * Reports no notifications on experiment start: it ignores both arguments and completes at once
 * with an empty list.
 */
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Measurements.Cross;
using SollaRix.Server.Domain.Measurements.Executables;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.CrossDomain
{
    public class ScriptExecutionTestCellCrossDomainService
        : IScriptExecutionTestCellCrossDomainService
    {
        /// <summary>
        /// No data is loaded or changed, and the transaction is not used.
        /// </summary>
        public Task<IList<NotificationObject?>> UpdateOnExperimentStartAsync(ExecutableScript[] experiment, SharedTransaction transaction)
        {
            return Task.FromResult<IList<NotificationObject?>>([]);
        }
    }
}
