/*
 * Adds a POST operation to the OpenAPI document for every query type that FindApiTypes returns for
 * the document's version. Each operation gets an id built from the type name and a tag from its
 * associated entity, or "Other" when there is none. Its required JSON body carries the query's
 * schema, and it has a bare 200 response.
 */
using Microsoft.OpenApi.Models;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace SollaRix.Server.Tools.OpenApiDocumentationGeneration;

/// <summary>
/// One POST path per query of the document's API version (api/{version}/query/{name}), the query
/// as the JSON body.
/// </summary>
public class QueryDocumentFilter : IDocumentFilter
{
    public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
    {
        foreach (var queryType in SwashbuckleHelpers.FindApiTypes<IQuery>(swaggerDoc.Info.Version))
        {
            var path = $"/api/{swaggerDoc.Info.Version}/query/{queryType.ToSwaggerName()}";
            // A path already in the document is left as it is. Without this check, Paths.Add would
            // throw on the duplicate key.
            if (swaggerDoc.Paths.ContainsKey(path))
                continue;

            var post = new OpenApiOperation
            {
                OperationId = $"{queryType.Name}_Query",
                Tags = new List<OpenApiTag> { new() { Name = queryType.GetAssociatedEntityName() ?? "Other" } },
                RequestBody = new OpenApiRequestBody
                {
                    Required = true,
                    Content = new Dictionary<string, OpenApiMediaType>
                    {
                        ["application/json"] = new() { Schema = SwashbuckleHelpers.EnsureSchema(queryType, context) }
                    }
                },
                Responses = new OpenApiResponses { ["200"] = new() { Description = "Success" } }
            };

            swaggerDoc.Paths.Add(path, new OpenApiPathItem { Operations = { [OperationType.Post] = post } });
        }
    }
}
