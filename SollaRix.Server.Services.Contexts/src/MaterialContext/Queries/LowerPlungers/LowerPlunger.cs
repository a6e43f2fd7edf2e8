/*
 * Read model row for a lower plunger, as written by the list builder and returned by the queries.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.LowerPlungers;

using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.MaterialTypes;

/// <summary>
/// Public setters let the builder load a row, change it in place and upsert the same object.
/// </summary>
public class LowerPlunger : ResponseBase
{
    public LowerPlunger(Guid responseId, long versionNumber, string matchcode, string description, int height, MaterialType materialType, string base64Picture) : base(responseId, versionNumber)
    {
        Matchcode = matchcode;
        Description = description;
        Height = height;
        MaterialType = materialType;
        Base64Picture = base64Picture;
    }

    public string Matchcode { get; set; }

    public string Description { get; set; }

    public int Height { get; set; }

    /// <summary>
    /// Holds a full copy of the material type rather than only its id, so queries can filter on its
    /// name directly.
    /// </summary>
    public MaterialType MaterialType { get; set; }

    public string Base64Picture { get; set; }
}
