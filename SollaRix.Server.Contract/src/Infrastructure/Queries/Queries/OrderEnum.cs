/*
 * Sort order for queries, written to JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

[JsonConverter(typeof(StringEnumConverter))]
public enum OrderEnum
{
    Ascending,
    Descending,
}
