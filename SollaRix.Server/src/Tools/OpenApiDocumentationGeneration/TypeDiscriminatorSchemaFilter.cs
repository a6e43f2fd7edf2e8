/*
 * A schema filter run for each type. It walks the type's base classes, nearest first, and then its
 * interfaces. At the first base carrying [JsonPolymorphic] that lists this type with a
 * discriminator, it adds a required string property whose only allowed value is that
 * discriminator.
 */
using System.Reflection;
using System.Text.Json.Serialization;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace SollaRix.Server.Tools.OpenApiDocumentationGeneration;

/// <summary>
/// A type listed as [JsonDerivedType] of a polymorphic base gets the discriminator property
/// ("_t" or the base's own name) with its one fixed value, as the JSON carries it.
/// </summary>
public class TypeDiscriminatorSchemaFilter : ISchemaFilter
{
    public void Apply(OpenApiSchema schema, SchemaFilterContext context)
    {
        var type = context.Type;
        foreach (var baseType in BaseTypes(type))
        {
            var polymorphic = baseType.GetCustomAttribute<JsonPolymorphicAttribute>(false);
            var derived = baseType.GetCustomAttributes<JsonDerivedTypeAttribute>(false)
                .FirstOrDefault(attribute => attribute.DerivedType == type);
            // A base that is not polymorphic, does not list this type, or lists it without a
            // discriminator value, is passed over.
            if (polymorphic == null || derived?.TypeDiscriminator == null)
                continue;

            // "$type" is the discriminator name System.Text.Json uses when the base sets none.
            var propertyName = polymorphic.TypeDiscriminatorPropertyName ?? "$type";
            schema.Properties ??= new Dictionary<string, OpenApiSchema>();
            schema.Properties[propertyName] = new OpenApiSchema
            {
                Type = "string",
                Enum = new List<IOpenApiAny> { new OpenApiString(derived.TypeDiscriminator.ToString()) }
            };
            schema.Required ??= new HashSet<string>();
            schema.Required.Add(propertyName);
            // Stopping at the first match means a type under two polymorphic bases gets only the
            // discriminator of the one found first.
            return;
        }
    }

    private static IEnumerable<Type> BaseTypes(Type type)
    {
        for (var current = type.BaseType; current != null; current = current.BaseType)
            yield return current;
        foreach (var implemented in type.GetInterfaces())
            yield return implemented;
    }
}
