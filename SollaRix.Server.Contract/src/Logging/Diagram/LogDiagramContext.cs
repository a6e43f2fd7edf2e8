/*
 * Immutable record pairing a type string with an id, compared by value on both.
 */
namespace SollaRix.Server.Contract.Logging.Diagram
{
    public record LogDiagramContext(
        string Type,
        string Id
    );
}
