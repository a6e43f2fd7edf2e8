/*
 * Exposes the kind of a default value as a plain integer Type.
 */
namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues;

public interface IDefaultValue
{
    public int Type { get; set; }
}
