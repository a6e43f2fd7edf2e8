using Microsoft.OpenApi.Models;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace SollaRix.Server.Tools.OpenApiDocumentationGeneration;

/// <summary>
/// Commands and queries without properties still get a schema (an empty object), so a client can
/// find every type it may send.
/// </summary>
public class IncludeEmptyClassesDocumentFilter : IDocumentFilter
{
    public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
    {
        var types = SwashbuckleHelpers.FindApiTypes<ICommand>(swaggerDoc.Info.Version)
            .Concat(SwashbuckleHelpers.FindApiTypes<IQuery>(swaggerDoc.Info.Version))
            .Where(type => type.GetProperties().Length == 0);

        foreach (var type in types)
        {
            if (!context.SchemaRepository.TryLookupByType(type, out _))
                SwashbuckleHelpers.EnsureSchema(type, context);
        }
    }
}
