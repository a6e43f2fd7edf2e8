/*
 * A document filter that acts only on the integration version. It registers an API-key scheme,
 * read from the header that ApiKeyAuthMiddleware.XApiKeyHeader names, and makes that scheme a
 * requirement for the whole document.
 */
using Microsoft.OpenApi.Models;
using SollaRix.Server.Configurations;
using SollaRix.Server.Utils.Common.Integration;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace SollaRix.Server.Tools.OpenApiDocumentationGeneration;

/// <summary>
/// The integration API is guarded by the X-Api-Key header (ApiKeyAuthMiddleware); its document says
/// so, the internal one does not.
/// </summary>
public class SecurityDefinitionDocumentFilter : IDocumentFilter
{
    private const string SchemeName = "ApiKey";

    public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
    {
        if (swaggerDoc.Info.Version != ApiConstants.IntegrationV1)
            return;

        swaggerDoc.Components.SecuritySchemes[SchemeName] = new OpenApiSecurityScheme
        {
            Type = SecuritySchemeType.ApiKey,
            In = ParameterLocation.Header,
            Name = ApiKeyAuthMiddleware.XApiKeyHeader,
            Description = "Integration API key (read or write tier)"
        };

        // The requirement refers to the scheme by id, which must match the key used in
        // SecuritySchemes. An API-key scheme has no scopes, hence the empty list.
        swaggerDoc.SecurityRequirements.Add(new OpenApiSecurityRequirement
        {
            [new OpenApiSecurityScheme { Reference = new OpenApiReference { Type = ReferenceType.SecurityScheme, Id = SchemeName } }] = new List<string>()
        });
    }
}
