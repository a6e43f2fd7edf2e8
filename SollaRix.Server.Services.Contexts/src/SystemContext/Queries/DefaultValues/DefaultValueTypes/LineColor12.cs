/*
 * Line color variant; unlike LineColor2, its Type starts at 0 until set.
 */
namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues.DefaultValueTypes;

public class LineColor12 : LineColorBase
{
    public override int Type { get; set; }
}
