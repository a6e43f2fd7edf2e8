/*
 * Builds a text report with one line per difference between two JSON documents by walking both
 * trees together. CompareElements dispatches on value kind to object, array or scalar comparison,
 * and each of these recurses back into it with a longer path. Lines start with "-" for removed,
 * "+" for added and "~" for changed values, kinds or array lengths. Paths join property names with
 * dots and add array indexes in brackets, starting from an empty root path.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SollaRix.Server.Utils.Common.Json;

using System.Text.Json;
using System.Text;

public class JsonDiffComparer
{
    /// <summary>
    /// Equal documents give an empty string, and a parse failure is returned as the report text
    /// instead of being thrown.
    /// </summary>
    public static string CompareJson(string oldJson, string newJson)
    {
        try
        {
            var result = new StringBuilder();
            
            using var oldDoc = JsonDocument.Parse(oldJson);
            using var newDoc = JsonDocument.Parse(newJson);
            
            CompareElements(oldDoc.RootElement, newDoc.RootElement, result, "");
            
            return result.ToString();
        }
        catch (Exception ex)
        {
            // Malformed input lands here, and so do repeated property names, because ToDictionary
            // throws on them.
            return $"Error comparing JSON: {ex.Message}";
        }
    }

    private static void CompareElements(JsonElement oldElement, JsonElement newElement, StringBuilder result, string path)
    {
        // A kind mismatch reports only the two kinds and stops descending. True and False are
        // separate kinds, so true to false is reported as a type change.
        if (oldElement.ValueKind != newElement.ValueKind)
        {
            result.AppendLine($"~ Type changed at {path}: {oldElement.ValueKind} → {newElement.ValueKind}");
            return;
        }

        switch (oldElement.ValueKind)
        {
            case JsonValueKind.Object:
                CompareObjects(oldElement, newElement, result, path);
                break;
            case JsonValueKind.Array:
                CompareArrays(oldElement, newElement, result, path);
                break;
            default:
                CompareValues(oldElement, newElement, result, path);
                break;
        }
    }

    private static void CompareObjects(JsonElement oldElement, JsonElement newElement, StringBuilder result, string path)
    {
        // Properties are keyed by name, so their order in the objects never produces a difference.
        var oldProps = oldElement.EnumerateObject().ToDictionary(p => p.Name);
        var newProps = newElement.EnumerateObject().ToDictionary(p => p.Name);

        // Removed properties
        foreach (var key in oldProps.Keys.Except(newProps.Keys))
        {
            result.AppendLine($"- Removed at {PathJoin(path, key)}: {oldProps[key].Value}");
        }

        // Added properties
        foreach (var key in newProps.Keys.Except(oldProps.Keys))
        {
            result.AppendLine($"+ Added at {PathJoin(path, key)}: {newProps[key].Value}");
        }

        // Changed properties
        foreach (var key in oldProps.Keys.Intersect(newProps.Keys))
        {
            CompareElements(oldProps[key].Value, newProps[key].Value, result, PathJoin(path, key));
        }
    }

    private static void CompareArrays(JsonElement oldElement, JsonElement newElement, StringBuilder result, string path)
    {
        var oldLength = oldElement.GetArrayLength();
        var newLength = newElement.GetArrayLength();

        if (oldLength != newLength)
        {
            result.AppendLine($"~ Array length changed at {path}: {oldLength} → {newLength}");
        }

        var minLength = Math.Min(oldLength, newLength);
        for (var i = 0; i < minLength; i++)
        {
            // Elements are compared by position. For example, [1,2] to [0,1,2] reports a length
            // change of 2 → 3, [0] 1 → 0, [1] 2 → 1, and an addition at [2] with value 2.
            CompareElements(oldElement[i], newElement[i], result, $"{path}[{i}]");
        }

        for (var i = minLength; i < oldLength; i++)
        {
            result.AppendLine($"- Removed at {path}[{i}]: {oldElement[i]}");
        }

        for (var i = minLength; i < newLength; i++)
        {
            result.AppendLine($"+ Added at {path}[{i}]: {newElement[i]}");
        }
    }

    private static void CompareValues(JsonElement oldElement, JsonElement newElement, StringBuilder result, string path)
    {
        // JsonElement.ToString gives string contents without quotes and numbers as their raw text,
        // so 1.0 against 1 is reported as changed.
        var oldValue = oldElement.ToString();
        var newValue = newElement.ToString();

        if (oldValue != newValue)
        {
            result.AppendLine($"~ Changed at {path}: {oldValue} → {newValue}");
        }
    }

    private static string PathJoin(string path, string property)
    {
        // Root-level properties get no leading dot, so "" and "a" give "a", and "a" and "b" give
        // "a.b".
        return string.IsNullOrEmpty(path) ? property : path + "." + property;
    }
}
