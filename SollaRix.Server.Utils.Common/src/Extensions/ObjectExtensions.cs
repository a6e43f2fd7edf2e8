using SollaRix.Server.Utils.Common.Json;

namespace SollaRix.Server.Utils.Common.Extensions;

public static class ObjectExtensions
{
    /// <summary>
    /// The object as a T, or null when it is none.
    /// </summary>
    public static T? As<T>(this object? obj) where T : class => obj as T;

    /// <summary>
    /// Returns the object unchanged when present; on null it throws, naming the type and the id.
    /// </summary>
    public static T ThrowNotFoundForIdIfNull<T>(this T? obj, Guid id)
    {
        if (obj == null)
        {
            throw new Exception(typeof(T).Name + " was not found for id " + id);
        }

        return obj;
    }

    /// <summary>
    /// A readable text of the object for debug logs: indented JSON, or its ToString where it does
    /// not serialize, prefixed with the variable name when one is given.
    /// </summary>
    public static string Dump(this object? obj, string? variableName = null)
    {
        string text;
        try
        {
            text = obj is null or string ? obj?.ToString() ?? "null" : obj.SerializeWithPrettyOptions();
        }
        catch (Exception)
        {
            text = obj!.ToString() ?? obj.GetType().Name;
        }

        return string.IsNullOrEmpty(variableName) ? text : variableName + " = " + text;
    }
}
