/*
 * Pairs a read model's name, fixed at construction, with a state value that callers can change at
 * any time.
 */
using SollaRix.Server.Contract.Infrastructure.Subscriptions;

namespace SollaRix.Server.Services.Contexts.SystemContext.ProcessManagers.ImportProcess
{
    public class ReadmodelState
    {
        public ReadmodelState(string readmodelName)
        {
            ReadmodelName = readmodelName;
        }

        public ReadModelStateEnum State { get; set; }

        public string ReadmodelName { get; }
    }
}
