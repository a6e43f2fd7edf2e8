/*
 * Read model row for a sealing ring, whose public setters let the list builder edit it in place.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.SealingRings;

using SollaRix.Server.Contract.Infrastructure.Queries;

public class SealingRing : ResponseBase
{
    public SealingRing(Guid responseId, long versionNumber, string matchcode, string description, string base64Picture) : base(responseId, versionNumber)
    {
        Matchcode = matchcode;
        Description = description;
        Base64Picture = base64Picture;
    }

    public string Matchcode { get; set; }

    public string Description { get; set; }

    public string Base64Picture { get; set; }
}
