/*
 * Resolves a type name, with or without a version, to a nullable Type.
 */
namespace SollaRix.Server.Utils.Common.Types;

public interface ITypeFinder<TInterface>
{
    Type? FindType(string typeName);
    Type? FindType(string typeName, string version);
}
