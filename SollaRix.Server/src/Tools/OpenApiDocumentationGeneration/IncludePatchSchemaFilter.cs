using Microsoft.OpenApi.Models;
using SollaRix.Server.Utils.Common.CQRS;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace SollaRix.Server.Tools.OpenApiDocumentationGeneration;

/// <summary>
/// The patches the server pushes to subscribed clients are no request or response of a path, so
/// their schemas are added here.
/// </summary>
public class IncludePatchSchemaFilter : IDocumentFilter
{
    public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
    {
        foreach (var patchType in SwashbuckleHelpers.FindApiTypes<IPatch>(swaggerDoc.Info.Version))
        {
            if (!context.SchemaRepository.TryLookupByType(patchType, out _))
                SwashbuckleHelpers.EnsureSchema(patchType, context);
        }
    }
}
