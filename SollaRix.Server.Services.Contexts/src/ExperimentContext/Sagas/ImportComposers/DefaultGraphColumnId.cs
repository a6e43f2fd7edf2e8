/*
 * A response that adds no data of its own and only passes its id and version number to
 * ResponseBase.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ImportComposers
{
    public class DefaultGraphColumnId : ResponseBase
    {
        public DefaultGraphColumnId(Guid responseId, long versionNumber) : base(responseId, versionNumber)
        {
        }
    }
}
