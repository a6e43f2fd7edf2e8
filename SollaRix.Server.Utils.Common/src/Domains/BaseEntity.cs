/*
 * Base record giving entities a Guid identifier and an integer version, both left out of JSON
 * serialization.
 */
using System.Text.Json.Serialization;

namespace SollaRix.Server.Utils.Common.Domains;

public record BaseEntity
{
    [JsonIgnore] public Guid Id { get; set; }

    [JsonIgnore] public int Version { get; set; }
}
