using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.Actors;
using SollaRix.Server.Utils.Common.CQRS;
using System;

namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors
{
    /// <summary>
    /// Shares the "DataCollector" entity name with the state query, so both fall under the same
    /// permission entity. It is answered with a CommandResult; when ScriptExecutionId is null, the
    /// batch is not attached to a script run.
    /// </summary>
    [EntityInformation(Name = "DataCollector")]
    public class RetryPatTesterDataImport : BaseCommand, IControllerRequestFor<CommandResult>
    {
        /// <summary>
        /// Script execution id to which the measurement batch will attach.
        /// </summary>
        public Guid? ScriptExecutionId { get; set; }

        /// <summary>
        /// Whether to ignore the batch if the pattester didn't send line numbers.
        /// </summary>
        public bool IgnoreMissingLineNumbers { get; set; }
    }
}
