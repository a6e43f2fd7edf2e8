namespace SollaRix.Server.Commands.Attributes;

/// <summary>
/// Marks a repository interface whose implementation is generated from its members.
/// </summary>
[AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
public sealed class GenerateRepositoryImplAttribute : Attribute
{
}

/// <summary>
/// Gives the body the generated repository uses for this member, copied in as written.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
public sealed class CustomMethodImplFooterAttribute : Attribute
{
    public CustomMethodImplFooterAttribute(string code)
    {
        Code = code;
    }

    public string Code { get; }
}
