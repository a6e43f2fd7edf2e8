// Stand-in for Appccelerate.StateMachine (not served): a value that may not be set yet, used for
// the current state when a machine is saved or loaded.
namespace Appccelerate.StateMachine.Infrastructure;

public interface IInitializable<out T>
{
    bool IsInitialized { get; }

    T ExtractOrThrow();
}

public class Initializable<T> : IInitializable<T>
{
    private readonly T _value;

    private Initializable(bool isInitialized, T value)
    {
        IsInitialized = isInitialized;
        _value = value;
    }

    public bool IsInitialized { get; }

    public static IInitializable<T> Initialized(T value) => new Initializable<T>(true, value);

    public static IInitializable<T> UnInitialized() => new Initializable<T>(false, default!);

    public T ExtractOrThrow() =>
        IsInitialized ? _value : throw new InvalidOperationException("The value is not initialized.");
}
