/*
 * Shared RGBA color payload, one byte per channel (0 to 255); each subclass supplies its own Type
 * number.
 */
namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues.DefaultValueTypes;

public abstract class LineColorBase : IDefaultValue
{
    public byte R { get; set; }
    public byte G { get; set; }
    public byte B { get; set; }
    public byte A { get; set; }

    public abstract int Type { get; set; }
}
