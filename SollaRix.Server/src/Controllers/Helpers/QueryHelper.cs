/*
 * Binds a query type from the request's query string. It first builds a JsonObject keyed by each
 * property name with its first letter lowercased. It then serializes that object and deserializes
 * it into the target type with the chosen JSON options. Scalar properties take their matching
 * parameter. A non-scalar property with no matching parameter receives the parameters that match
 * no property.
 */
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SollaRix.Server.Controllers.Helpers;

public static class QueryHelper
{
    public static object FillQueryPropertiesFromQueryParameters(Type queryType, HttpContext httpContext, bool caseInsensitive)
    {
        var comparer = caseInsensitive ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;

        var queryObject = new JsonObject();

        // The comparer decides whether "PageSize" matches "pageSize". Null values are dropped
        // before binding.
        var queryParams = httpContext.Request.Query
            .ToDictionary(
                kvp => kvp.Key,
                kvp => kvp.Value.Where(v => v != null).Cast<string>().ToArray(),
                comparer);

        foreach (var property in queryType.GetProperties())
        {
            var jsonNode = BuildPropertyValue(property, queryParams, comparer);

            if (jsonNode != null)
            {
                // Properties with no value are left out of the JSON, so they keep whatever the
                // deserializer assigns by default.
                queryObject[property.Name.ToLowerFirstLetter()] = jsonNode;
            }
        }

        // In case-sensitive mode the Strict options are used for both serializing and
        // deserializing.
        var options = caseInsensitive ? JsonOptionsProvider.Options : JsonOptionsProvider.Strict;

        var jsonString = queryObject.ToJsonString(options);

        // A null deserialization result is turned into an exception rather than returned.
        return JsonSerializer.Deserialize(jsonString, queryType, options) ?? throw new Exception("Deserialization of query parameters failed");
    }

    /// <summary>
    /// Repeated keys become a JSON array, e.g. "?ids=a&amp;ids=b" gives ["a","b"]. A single key
    /// gives a JSON string, and a key present with no values gives null.
    /// </summary>
    private static JsonNode? BuildPropertyValue(PropertyInfo property, Dictionary<string, string[]> queryParams, StringComparer comparer)
    {
        var queryParamName = property.Name.ToLowerFirstLetter();

        if (queryParams.TryGetValue(queryParamName, out var propertyValue))
        {
            if (propertyValue.Length > 1)
            {
                var array = new JsonArray();
                foreach (var v in propertyValue)
                {
                    array.Add(v);
                }

                return array;
            }

            if (propertyValue.Length == 1)
            {
                return JsonValue.Create(propertyValue[0]);
            }

            return null;
        }

        // A non-scalar property with no matching parameter is given every parameter that matches no
        // top-level property, as an object. This lets nested types bind from flat keys, but each such
        // unmatched property receives the same object.
        var propertyType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
        // Primitive-like types and the listed date, time and Guid structs never take the
        // leftover-parameter object.
        if (Type.GetTypeCode(propertyType) != TypeCode.Object
            || propertyType == typeof(Guid) || propertyType == typeof(DateTimeOffset)
            || propertyType == typeof(TimeSpan) || propertyType == typeof(DateOnly)
            || propertyType == typeof(TimeOnly))
        {
            return null;
        }

        // Leftovers are judged against the declaring type's properties. For example, with
        // properties Page and Filter, "?page=2&status=open" gives Filter {"status":"open"}.
        var topLevelPropertyNames = property.DeclaringType?
            .GetProperties()
            .Select(p => p.Name.ToLowerFirstLetter())
            .ToHashSet(comparer)
            ?? new HashSet<string>(comparer);

        var unknownParams = queryParams
            .Where(kvp => !topLevelPropertyNames.Contains(kvp.Key))
            .ToArray();

        if (unknownParams.Length > 0)
        {
            var nested = new JsonObject();
            foreach (var (left, values) in unknownParams)
            {
                if (values.Length > 1)
                {
                    var array = new JsonArray();
                    foreach (var v in values)
                    {
                        array.Add(v);
                    }

                    nested[left] = array;
                }
                else if (values.Length == 1)
                {
                    nested[left] = values[0];
                }
            }

            // An object whose leftover keys all had empty values collapses to null, so the
            // property is omitted.
            return nested.Count > 0 ? nested : null;
        }

        return null;
    }
}
