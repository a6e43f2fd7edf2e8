/*
 * Base for query responses, carrying a response id, a version number and a success flag.
 */
using HashCode = SollaRix.Server.Contract.Infrastructure.Tools.HashCode;

namespace SollaRix.Server.Contract.Infrastructure.Queries;

public class ResponseBase : IResponse
{
    protected ResponseBase(Guid responseId, long versionNumber)
    {
        ResponseId = responseId;
        VersionNumber = versionNumber;
    }

    public long VersionNumber { get; set; }
    public Guid ResponseId { get; set; }
    public bool IsSuccessful { get; set; }

    /// <summary>
    /// Equality and hashing use only ResponseId, so two responses with the same id compare equal
    /// even when VersionNumber or IsSuccessful differ.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return obj is ResponseBase other && Equals(other);
    }

    public bool Equals(ResponseBase other)
    {
        return ResponseId.Equals(other.ResponseId);
    }

    public override int GetHashCode()
    {
        return (int)HashCode.Start.Hash(ResponseId);
    }
}
