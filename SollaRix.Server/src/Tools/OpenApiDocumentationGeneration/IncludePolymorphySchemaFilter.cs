/*
 * A document filter that, for every type in the loaded SollaRix assemblies carrying
 * [JsonPolymorphic] and already in the schema repository, adds the schema of each
 * [JsonDerivedType] it names to the base schema's oneOf.
 */
using System.Reflection;
using System.Text.Json.Serialization;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace SollaRix.Server.Tools.OpenApiDocumentationGeneration;

/// <summary>
/// Every polymorphic base in the document lists its derived types (oneOf), and each derived type
/// gets a schema even where no path names it.
/// </summary>
public class IncludePolymorphySchemaFilter : IDocumentFilter
{
    public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
    {
        // Only assemblies already loaded at this moment are scanned, and only bases that some
        // schema already uses are touched.
        var bases = AppDomain.CurrentDomain.GetAssemblies()
            .Where(assembly => assembly.FullName?.StartsWith("SollaRix") == true)
            .SelectMany(assembly => assembly.GetTypes())
            .Where(type => type.GetCustomAttribute<JsonPolymorphicAttribute>(false) != null)
            .Where(type => context.SchemaRepository.TryLookupByType(type, out _));

        // The query is lazy; ToList fixes the set of bases before EnsureSchema starts adding
        // schemas to the repository.
        foreach (var baseType in bases.ToList())
        {
            context.SchemaRepository.TryLookupByType(baseType, out var reference);
            // A base known to the repository but missing from the document's components is
            // skipped.
            if (!swaggerDoc.Components.Schemas.TryGetValue(reference.Reference.Id, out var baseSchema))
                continue;

            foreach (var derived in baseType.GetCustomAttributes<JsonDerivedTypeAttribute>(false))
            {
                var derivedSchema = SwashbuckleHelpers.EnsureSchema(derived.DerivedType, context);
                // The entries are compared by reference id, so the same derived type is added to
                // oneOf at most once.
                if (baseSchema.OneOf.All(schema => schema.Reference?.Id != derivedSchema.Reference?.Id))
                    baseSchema.OneOf.Add(derivedSchema);
            }
        }
    }
}
