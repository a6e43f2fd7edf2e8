/*
 * Adds a POST operation to the OpenAPI document for every concrete ICommand class in the loaded
 * assemblies whose API version matches the document's version. For each command, Apply builds the
 * path from the version and the command's swagger name, uses the ICommandResultDto schema as the
 * 200 response, and generates the JSON request body schema from the command type.
 * EnsureCommandResultDerivedSchemas registers schemas for the result subtypes listed by
 * JsonDerivedTypeAttribute in the shared schema repository. ExtractDocumentation turns static
 * methods named by ApiDocumentationAttribute into named request examples.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Integration;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Reflection;
using System.Text.Json.Serialization;


namespace SollaRix.Server.Tools.OpenApiDocumentationGeneration;


public class CommandDocumentFilter : IDocumentFilter
{
    public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
    {

        // Scans every type of every assembly loaded in the current domain; abstract types and
        // interfaces are dropped, so only instantiable command classes get a path, filtered by the
        // document's Info.Version.
        var commandTypes = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(assembly => assembly.GetTypes())
            .Where(type => !type.IsAbstract)
            .Where(type => typeof(ICommand).IsAssignableFrom(type) && !type.IsInterface)
            .Where(type => ApiVersionExtensions.IsTypeForApiVersion(type, swaggerDoc.Info.Version))
            .ToArray();

        foreach (var commandType in commandTypes)
        {
            // For a document version "v1" and a command whose swagger name is "Foo", the path is
            // "/api/v1/command/Foo".
            var path = $"/api/{swaggerDoc.Info.Version}/command/{commandType.ToSwaggerName()}";
            // Every command shares the ICommandResultDto schema as its 200 response, produced
            // through the same schema repository that later holds the derived result schemas.
            var commandResultSchema = context.SchemaGenerator.GenerateSchema(typeof(ICommandResultDto), context.SchemaRepository);

            //We need the schemas of all types derived from ICommandResultDto that are not used elsewhere, because they won't be generated because of IsAdditionalPropertiesAllowed property of the parnet class
            EnsureCommandResultDerivedSchemas(context);
            //HACK: set the command schema IsAdditionalPropertiesAllowed to true
            commandResultSchema.AdditionalPropertiesAllowed = true;

            // OperationId uses the CLR Name rather than the swagger name, and the single tag
            // groups operations by associated entity, falling back to "Other" when none is
            // returned.
            var post = new OpenApiOperation
            {
                OperationId = $"{commandType.Name}_Execute",
                Responses = new OpenApiResponses
                {
                    ["200"] = new()
                    {
                        Description = "Success",
                        Content = new Dictionary<string, OpenApiMediaType>
                        {
                            ["application/json"] = new()
                            {
                                Schema = commandResultSchema
                            }
                        }
                    }
                },
                Tags = new List<OpenApiTag>
                {
                    new()
                    {
                        Name = commandType.GetAssociatedEntityName() ?? "Other"
                    }
                }
            };

            // Read before the request body is built because its examples are attached to the
            // body's media type; without ApiDocumentationAttribute the example set is empty.
            var documentation = ExtractDocumentation(commandType);
            // Required is true, so each command operation expects a JSON body shaped like the
            // command type's generated schema.
            post.RequestBody = new OpenApiRequestBody
            {
                Content = new Dictionary<string, OpenApiMediaType>
                {
                    ["application/json"] = new()
                    {
                        Schema = context.SchemaGenerator.GenerateSchema(
                            commandType, context.SchemaRepository
                        ),
                        Examples = documentation.Examples
                    }
                },
                Required = true
            };

            // The operation description is only set when the documentation supplies one.
            if (documentation.Description != null) post.Description = documentation.Description;

            var path_item = new OpenApiPathItem
            {
                Operations =
                {
                    [OperationType.Post] = post
                }
            };

            // Paths is a dictionary and Add throws ArgumentException on a duplicate key, so two
            // commands yielding the same path stop document generation.
            swaggerDoc.Paths.Add(path, path_item);
        }

    }


    /// <summary>
    /// Ensures OpenApi schemas are generated for all result types derived from ICommandResultDto to be referenced by corresponding commands.
    /// </summary>
    private static void EnsureCommandResultDerivedSchemas(DocumentFilterContext context)
    {
        // Reads JsonDerivedTypeAttribute from ICommandResultDto itself and keeps each DerivedType
        // once, so two attributes naming the same subtype with different discriminators give one
        // type.
        var dtoTypes = typeof(ICommandResultDto)
            .GetCustomAttributes(typeof(JsonDerivedTypeAttribute), true)
            .OfType<JsonDerivedTypeAttribute>()
            .Select(x => x.DerivedType)
            .Distinct()
            .ToArray();

        // The lookup skips types already in the repository, which keeps repeated calls from Apply,
        // one per command, from generating a schema twice.
        foreach (var dtoType in dtoTypes)
        {
            // skip if schema already present
            if (context.SchemaRepository.TryLookupByType(dtoType, out _))
                continue;

            context.SchemaGenerator.GenerateSchema(dtoType, context.SchemaRepository);
        }
    }


    /// <summary>
    /// Builds named request examples from the static methods listed on the first
    /// ApiDocumentationAttribute of the command type.
    /// </summary>
    private static MultiExampleDocumentation ExtractDocumentation(Type commandType)
    {
        var docAttr = commandType.GetCustomAttributes(true).OfType<ApiDocumentationAttribute>().FirstOrDefault();
        // No attribute or an empty name list yields no examples and no description.
        if (docAttr == null || docAttr.StaticMethodNames.Length == 0) return new MultiExampleDocumentation([], null);

        var examples = new Dictionary<string, OpenApiExample>();

        foreach (var declaredMethodName in docAttr.StaticMethodNames)
        {
            // A name with no matching static method is skipped; GetMethod throws
            // AmbiguousMatchException when several overloads share that name.
            var method = commandType.GetMethod(
                declaredMethodName,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (method == null) continue;

            // sanity check: no parameters allowed
            if (method.GetParameters().Length > 0)
                throw new InvalidOperationException(
                    $"Documentation method '{declaredMethodName}' on {commandType.Name} must take no parameters");

            // invoke & collect
            var result = method.Invoke(null, null);
            // Only an ApiDocumentationResult becomes an example; any other return value, null
            // included, is ignored, and a repeated ExampleName overwrites the earlier entry.
            switch (result)
            {
                case ApiDocumentationResult doc:
                {
                    var openApiExample = new OpenApiExample
                    {
                        Value = OpenApiExampleBuilder.BuildExample(doc.Example),
                        Description = doc.Description
                    };
                    examples[doc.ExampleName] = openApiExample;
                    break;
                }
            }
        }

        // Description is left null; the dictionary may be empty when no method returned a
        // documentation result.
        return new MultiExampleDocumentation(examples, null);
    }

    /// <summary>
    /// Pairs the request examples with an optional operation description for Apply.
    /// </summary>
    private record MultiExampleDocumentation(
        Dictionary<string, OpenApiExample> Examples,
        string? Description);
}
