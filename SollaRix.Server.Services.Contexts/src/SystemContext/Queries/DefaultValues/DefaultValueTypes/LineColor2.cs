/*
 * Line color variant that reports Type 2 unless changed after construction.
 */
namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues.DefaultValueTypes;

public class LineColor2 : LineColorBase
{
    public override int Type { get; set; } = 2;
}
