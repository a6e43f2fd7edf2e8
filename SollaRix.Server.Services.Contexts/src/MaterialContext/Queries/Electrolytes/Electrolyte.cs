/*
 * Holds one electrolyte row in the read model; the base class keeps id and version, and the other
 * properties stay settable so the list builder can change rows in place.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrolytes;

public class Electrolyte : ResponseBase
{
     
    public Electrolyte(System.Guid responseId, long versionNumber, string matchcode, string description, string base64Picture) : base(responseId, versionNumber)
    {
        Matchcode = matchcode;
        Description = description;
        Base64Picture = base64Picture;          
    }    
    
    public string Matchcode { get; set; }
    public string Description { get; set; }
    public string Base64Picture { get; set; }
}
