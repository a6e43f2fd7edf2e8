using System.Reflection;
using System.Text.Json;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Json;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace SollaRix.Server.Tools.OpenApiDocumentationGeneration;

public static class SwashbuckleHelpers
{
    /// <summary>
    /// The type name with its generic arguments ("PagedResultOfElectrodeDto") and, for nested
    /// types, its declaring type, so equal names of different types stay apart.
    /// </summary>
    public static string DefaultSchemaIdSelector(Type type)
    {
        var name = type.IsGenericType
            ? type.Name[..type.Name.IndexOf('`')] + "Of" + string.Join("And", type.GetGenericArguments().Select(DefaultSchemaIdSelector))
            : type.IsArray ? DefaultSchemaIdSelector(type.GetElementType()!) + "Array" : type.Name;

        return type.DeclaringType != null && !type.IsGenericParameter
            ? DefaultSchemaIdSelector(type.DeclaringType) + name
            : name;
    }

    /// <summary>
    /// The entity a command or query belongs to, from its [EntityInformation]; null when it has none.
    /// </summary>
    public static string? GetAssociatedEntityName(this Type type)
        => type.GetCustomAttributes<EntityInformationAttribute>(true).FirstOrDefault()?.Name;

    /// <summary>
    /// Concrete types of the loaded assemblies that implement T and belong to the given API version.
    /// </summary>
    internal static Type[] FindApiTypes<T>(string version)
        => AppDomain.CurrentDomain.GetAssemblies()
            .Where(assembly => assembly.FullName?.StartsWith("SollaRix") == true)
            .SelectMany(assembly => assembly.GetTypes())
            .Where(type => !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters)
            .Where(type => typeof(T).IsAssignableFrom(type))
            .Where(type => type.IsTypeForApiVersionSafe(version))
            .ToArray();

    private static bool IsTypeForApiVersionSafe(this Type type, string version)
        => Utils.Common.Integration.ApiVersionExtensions.IsTypeForApiVersion(type, version);

    /// <summary>
    /// The schema of a type, generated once into the document's repository.
    /// </summary>
    internal static OpenApiSchema EnsureSchema(Type type, DocumentFilterContext context)
        => context.SchemaGenerator.GenerateSchema(type, context.SchemaRepository);
}

public static class OpenApiExampleBuilder
{
    /// <summary>
    /// The example object as it goes over the wire (the server's JSON options), as an OpenAPI value.
    /// </summary>
    public static IOpenApiAny BuildExample(object example)
        => OpenApiAnyFactory.CreateFromJson(JsonSerializer.Serialize(example, example.GetType(), JsonOptionsProvider.Options));
}
