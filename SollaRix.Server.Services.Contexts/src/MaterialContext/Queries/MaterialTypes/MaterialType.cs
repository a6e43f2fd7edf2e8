/*
 * Read model row for a material type, edited in place by its list builder.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.MaterialTypes;

using SollaRix.Server.Contract.Infrastructure.Queries;

public class MaterialType : ResponseBase
{
    public MaterialType(Guid responseId, long versionNumber, string name, string shortName, bool isReuseable) : base(responseId, versionNumber)
    {
        Name = name;
        ShortName = shortName;
        IsReuseable = isReuseable;
    }

    public string Name { get; set; }

    /// <summary>
    /// The entry with ShortName "--" is the fallback the lower plunger builder assigns for unknown
    /// or deleted types.
    /// </summary>
    public string ShortName { get; set; }

    public bool IsReuseable { get; set; }
}
