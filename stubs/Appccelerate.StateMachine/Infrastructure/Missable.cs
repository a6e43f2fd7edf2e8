// Stand-in for Appccelerate.StateMachine (not served): a value that may be missing, such as the
// event of the transition into the initial state.
namespace Appccelerate.StateMachine.Infrastructure;

public class Missable<T>
{
    private readonly T _value;

    public Missable(T value)
    {
        _value = value;
        IsMissing = false;
    }

    private Missable()
    {
        _value = default!;
        IsMissing = true;
    }

    public static Missable<T> Missing { get; } = new();

    public bool IsMissing { get; }

    public T Value => IsMissing ? throw new InvalidOperationException("The value is missing.") : _value;

    public override string ToString() => IsMissing ? "missing" : _value?.ToString() ?? string.Empty;
}
