/*
 * Read model record for one upper plunger: the base response id and version, plus matchcode,
 * description, an embedded material type and a picture held as a base64 string. Its properties are
 * settable so the list builder can update a stored instance in place.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.MaterialTypes;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.UpperPlungers;

public class UpperPlunger : ResponseBase
{
    public UpperPlunger(Guid responseId, long versionNumber, string matchcode, string description,
        MaterialType materialType, string base64Picture) : base(responseId, versionNumber)
    {
        Matchcode = matchcode;
        Description = description;
        MaterialType = materialType;
        Base64Picture = base64Picture;
    }


    public string Matchcode { get; set; }
    public string Description { get; set; }
    public MaterialType MaterialType { get; set; }
    public string Base64Picture { get; set; }
}
