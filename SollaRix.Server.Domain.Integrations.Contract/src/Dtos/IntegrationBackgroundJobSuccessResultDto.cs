/*
 * A successful integration background job result, carrying a reason that is not required and may
 * be left unset.
 */
using SollaRix.Server.Utils.Common.Reasons.Dtos;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos
{
    public record IntegrationBackgroundJobSuccessResultDto : IIntegrationBackgroundJobResultDto
    {
        public ReasonDto Reason { get; init; }
    }
}
