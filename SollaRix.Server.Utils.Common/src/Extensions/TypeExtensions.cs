namespace SollaRix.Server.Utils.Common.Extensions;

public static class TypeExtensions
{
    /// <summary>
    /// The name a command or query has in the API: its type name in kebab case, without generic
    /// arity, e.g. "create-or-update-script-command".
    /// </summary>
    public static string ToSwaggerName(this Type type) => type.Name.ToSwaggerName();

    /// <inheritdoc cref="ToSwaggerName(Type)"/>
    public static string ToSwaggerName(this string typeName)
    {
        var tick = typeName.IndexOf('`');
        return (tick >= 0 ? typeName[..tick] : typeName).ToKebabCase();
    }
}
