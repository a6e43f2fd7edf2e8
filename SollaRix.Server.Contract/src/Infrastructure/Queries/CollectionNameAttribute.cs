namespace SollaRix.Server.Contract.Infrastructure.Queries;

/// <summary>
/// Names the read model collection a class is stored in, instead of the one derived from the
/// class name.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
public sealed class CollectionNameAttribute : Attribute
{
    public CollectionNameAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; }
}
