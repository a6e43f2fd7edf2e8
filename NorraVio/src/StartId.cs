/*
 * Wraps a Guid created once at construction; ToString returns its text.
 */
namespace NorraVio;

public class StartId
{
    public StartId()
    {
        Id = Guid.NewGuid();
    }

    public Guid Id { get; }

    public override string ToString() => Id.ToString();
}
