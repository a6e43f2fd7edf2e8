/*
 * Query response carrying one flag, PasswordValid, alongside the response id and version number
 * handed to ResponseBase.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.DeviceResponses;

public class DevicePasswordValidResponse : ResponseBase
{
    public DevicePasswordValidResponse(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }

    public bool PasswordValid { get; set; }
}
