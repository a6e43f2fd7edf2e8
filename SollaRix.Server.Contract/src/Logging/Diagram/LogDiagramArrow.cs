/*
 * Immutable record of text, a type string and an untyped payload, compared by value using
 * Payload's own Equals.
 */
namespace SollaRix.Server.Contract.Logging.Diagram
{
    public record LogDiagramArrow(
        string Text,
        string Type,
        object Payload
    );
}
