namespace SollaRix.Server.Contract.Infrastructure.Tools;

/// <summary>
/// Fluent hash combiner: HashCode.Start.Hash(a).Hash(b) gives the same value for equal inputs in
/// the same order. Converts to int.
/// </summary>
public readonly struct HashCode
{
    private readonly int _value;

    private HashCode(int value) => _value = value;

    public static HashCode Start => new(17);

    public HashCode Hash<T>(T obj)
    {
        var h = obj is null ? 0 : EqualityComparer<T>.Default.GetHashCode(obj);
        return new HashCode(unchecked(_value * 31 + h));
    }

    public static implicit operator int(HashCode hashCode) => hashCode._value;

    public override int GetHashCode() => _value;
}
