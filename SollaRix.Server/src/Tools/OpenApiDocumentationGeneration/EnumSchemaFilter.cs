using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;


namespace SollaRix.Server.Tools.OpenApiDocumentationGeneration;


/// <summary>
/// Allow transformation from default JSON to OpenAPI enum definitions
/// </summary>
/// <remarks>
/// Default json for enum:
///   { "Enum": [ 0, 1 ] }
/// OpenAPI / Swashbuckle
///   { "Enum": [ "None", "Admin" ] }
/// </remarks>
public class EnumSchemaFilter : ISchemaFilter
{
    /// <summary>
    /// Replaces numeric enum values with their member names, e.g. [0, 1] becomes ["None", "Admin"].
    /// </summary>
    public void Apply(OpenApiSchema model, SchemaFilterContext context)
    {
        if (context.Type.IsEnum)
        {
            model.Enum.Clear();
            // Names are listed in declaration order; this only matches the wire format if enums
            // are serialized as strings.
            Enum.GetNames(context.Type).ToList().ForEach(n => model.Enum.Add(new OpenApiString(n)));
        }
    }
}
