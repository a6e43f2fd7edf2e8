using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SollaRix.Server.Utils.Common.Integration;


[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
public sealed class ApiDocumentationAttribute : Attribute
{
    public ApiDocumentationAttribute(params string[] staticMethodNames)
    {
        StaticMethodNames = staticMethodNames;
    }

    public string[] StaticMethodNames { get; }
}


/// <summary>
/// Without AttributeUsage the defaults apply: any target, one per target, inherited.
/// </summary>
public class ApiVersionAttribute : Attribute
{
    public ApiVersionAttribute(string version)
    {
        // Each attribute carries exactly one version.
        Versions = new[] { version };
    }

    public string[] Versions { get; }
}


public class ApiConstants
{
    /// <summary>
    /// Marks properties or values that are internal and should not include version codes in REST endpoints or ASP.NET Swagger documentation.
    /// </summary>
    public const string Internal = "internal";

    /// <summary>
    /// API Version integration-v1-alpha
    /// </summary>
    public const string IntegrationV1 = "integration-v1-alpha";
}



public sealed record ApiDocumentationResult(object Example, string Description, string ExampleName);

public sealed record ApiDocumentation(Dictionary<string, ApiDocumentationResult> Examples, string Description);


public static class ApiVersionExtensions
{
    /// <summary>
    /// Check if the type is for the current API version.
    /// If the type has no ApiVersionAttribute, returns true only for the internal version.
    /// </summary>
    public static bool IsTypeForApiVersion(this Type type, string version)
    {
        
        // With inherit set to true, a base class's version tag also applies to derived types.
        var attributes = type.GetCustomAttributes(true).OfType<ApiVersionAttribute>().ToArray();
        
        // If no attributes and we want internal version, then return true
        if (!attributes.Any() && version == ApiConstants.Internal)
        {
            return true;
        }

        // If no attributes and we want different then return false
        if (!attributes.Any())
        {
            return false;
        }

        // Check if any of the attributes have a version that matches the requested version
        return attributes.Any(attr => attr.Versions.Any(v => v == version));
    }
}
