/*
 * Builds the Markdown reference for the integration API at runtime. It writes fixed sections on
 * base URL, authentication and reference types. It then reflects over the contract assembly for
 * concrete types tagged for "integration-v1-alpha". Those types are grouped by entity attribute
 * and sorted by entity, then by operation name. Each type's example sections come from static
 * methods named in its ApiDocumentationAttribute.
 */
using SollaRix.Server.Configurations;
using SollaRix.Server.Domain.Integrations.Contract;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Domain.Integrations.Integration;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Integration;
using SollaRix.Server.Utils.Common.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SollaRix.Server.Controllers.Helpers;

public class IntegrationApiDocumentationProvider : IIntegrationApiDocumentationProvider
{
    /// <summary>
    /// baseUrl is inserted verbatim, so a trailing slash produces a double slash in the swagger
    /// link.
    /// </summary>
    public string BuildMarkdown(string baseUrl)
    {
        var sb = new StringBuilder();

        sb.AppendLine("# SollaRix Integration API");
        sb.AppendLine();
        sb.AppendLine("## Overview");
        sb.AppendLine();
        sb.AppendLine($"**Base URL:** `{baseUrl}`");
        sb.AppendLine();
        sb.AppendLine();
        sb.AppendLine($"**Authentication:** API key via HTTP header `{ApiKeyAuthMiddleware.XApiKeyHeader}`");
        sb.AppendLine();
        sb.AppendLine("Every request to the Integration API must include the header:");
        sb.AppendLine();
        sb.AppendLine("```");
        sb.AppendLine("X-Api-Key: <your-api-key>");
        sb.AppendLine("```");
        sb.AppendLine();
        sb.AppendLine("There are two key tiers:");
        sb.AppendLine();
        sb.AppendLine("- **Read key** — grants access to query endpoints only (GET)");
        sb.AppendLine("- **Write key** — grants access to both query and command endpoints (GET + POST)");
        sb.AppendLine();
        sb.AppendLine("During the alpha phase, API keys are issued manually and cannot be self-generated. To obtain a key, contact: support@vendor.example");
        sb.AppendLine();
        sb.AppendLine("Requests without a valid key return HTTP 401. Requests with a read key on a command endpoint return HTTP 403.");
        sb.AppendLine();

        sb.AppendLine("**Content-Type:** `application/json`");
        sb.AppendLine();
        sb.AppendLine("**Responses:** Always HTTP 200. Errors return `{\"success\": false, \"error\": \"...\"}`");
        sb.AppendLine();
        sb.AppendLine($"Swagger in case more details are needed: `{baseUrl}/swagger/integration-v1-alpha/swagger.json`");
        sb.AppendLine();

        sb.AppendLine("## Reference Types");
        sb.AppendLine();
        sb.AppendLine("**Ref Types:**");
        sb.AppendLine();
        // The reference samples are serialized with the application JSON options. IdRef uses
        // Guid.NewGuid, so its sample differs on every call.
        sb.AppendLine($"{nameof(NameRef)}: {NameRef.From("Experiment A").SerializeObjectWithApplicationOptions()} - Good for simplicity and idempotency on upserts");
        sb.AppendLine($"{nameof(ComplexNameRef)}: {new ComplexNameRef { Value = ["Experiment A", "Group A"] }.SerializeObjectWithApplicationOptions()} - Names for hierarchical stuctures. Can be used when documented.");
        sb.AppendLine($"{nameof(IdRef)}: {IdRef.From(Guid.NewGuid()).SerializeObjectWithApplicationOptions()} - Good for performance");
        sb.AppendLine($"{nameof(NewRef)}: {new NewRef().SerializeObjectWithApplicationOptions()} - For creation of new entities");
        sb.AppendLine();

        var assembly = typeof(IntegrationConstants).Assembly;
        var version = "integration-v1-alpha";

        // Only concrete classes pass the filter. Sorting by type name here only sets the order
        // before the later grouping and re-sorting.
        var types = assembly
            .GetTypes()
            .Where(t => t.IsTypeForApiVersion(version))
            .Where(t => !t.IsInterface && !t.IsAbstract)
            .OrderBy(t => t.Name)
            .ToArray();

        // Types without an EntityInformationAttribute fall into an "Other" group. A type counts as
        // a command when it is assignable to ICommand.
        var entityGroups = types
            .Select(t => new
            {
                Type = t,
                Entity = GetEntityName(t),
                IsCommand = typeof(Commands.Contract.ICommand).IsAssignableFrom(t),
                Name = GetOperationName(t)
            })
            .GroupBy(x => x.Entity)
            .OrderBy(g => g.Key)
            .ToList();

        foreach (var group in entityGroups)
        {
            sb.AppendLine($"## {group.Key}");
            sb.AppendLine();

            // Within an entity, operations are ordered by their title-cased name, not by type
            // name.
            foreach (var op in group.OrderBy(x => x.Name))
            {
                AppendOperationDocumentation(sb, op.Type, op.IsCommand, op.Name);
            }
        }

        return sb.ToString();
    }

    private static string GetEntityName(Type type)
    {
        var entityAttr = type.GetCustomAttributes<EntityInformationAttribute>().FirstOrDefault();

        return entityAttr?.Name ?? "Other";
    }

    private static string GetOperationName(Type type)
    {
        var kebabName = type.ToSwaggerName();

        return KebabCaseToTitleCase(kebabName);
    }

    /// <summary>
    /// Headings are written only per example, so a type without usable documentation adds nothing
    /// but a blank line. The endpoint line always says POST, with the path segment "command" or
    /// "query" chosen by isCommand.
    /// </summary>
    private static void AppendOperationDocumentation(StringBuilder sb, Type type, bool isCommand, string operationName)
    {
        var endpointName = type.ToSwaggerName();
        var endpointType  = isCommand ? "command" : "query";

        var documentation = GetApiDocumentation(type);

        if (documentation?.Examples is { Count: > 0 })
        {
            foreach (var (exampleName, example) in documentation.Examples)
            {
                sb.Append($"### {operationName}");

                // The example name is appended only when there are several, e.g. "### Set Set
                // Point (Minimal)".
                if (documentation.Examples.Count > 1)
                {
                    sb.Append($" ({exampleName})");
                }

                sb.AppendLine();
                sb.AppendLine();
                sb.AppendLine($"POST /api/integration-v1-alpha/{endpointType}/{endpointName}");
                sb.AppendLine();

                var doc = example;
                // Each example prints its own Description, not the aggregated description passed
                // to ApiDocumentation.
                sb.AppendLine(doc.Description);
                sb.AppendLine();
                sb.AppendLine(doc.Example.SerializeObjectWithApplicationOptions());
                sb.AppendLine();
            }
        }

        sb.AppendLine();
    }

    /// <summary>
    /// Returns null when the attribute is absent, names no methods, or none of them yields a
    /// result.
    /// </summary>
    private static ApiDocumentation? GetApiDocumentation(Type type)
    {
        var attribute = type.GetCustomAttributes<ApiDocumentationAttribute>().FirstOrDefault();

        if (attribute == null || attribute.StaticMethodNames.Length == 0)
        {
            return null;
        }

        var results = new Dictionary<string, ApiDocumentationResult>();
        string? description = null;

        foreach (var methodName in attribute.StaticMethodNames)
        {
            // Only static non-public methods are found, so a public method with a listed name is
            // skipped. Each one is invoked with no arguments.
            var method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.NonPublic);
            if (method == null)
            {
                continue;
            }

            var result = method.Invoke(null, null);
            if (result is not ApiDocumentationResult apiResult)
            {
                continue;
            }

            // The first non-null description wins. Results are keyed by ExampleName, so a later
            // duplicate name replaces the earlier entry.
            description ??= apiResult.Description;
            results[apiResult.ExampleName] = apiResult;
        }

        if (results.Count == 0)
        {
            return null;
        }

        return new ApiDocumentation(results, description ?? string.Empty);
    }

    /// <summary>
    /// Uppercases only the first character of each hyphen-separated word and keeps the rest as is,
    /// e.g. "set-set-point" becomes "Set Set Point".
    /// </summary>
    private static string KebabCaseToTitleCase(string kebab)
    {
        if (string.IsNullOrWhiteSpace(kebab))
        {
            return kebab;
        }

        var words = kebab.Split('-');

        return string.Join(" ", words.Select(w => char.ToUpper(w[0]) + w[1..]));
    }
}
