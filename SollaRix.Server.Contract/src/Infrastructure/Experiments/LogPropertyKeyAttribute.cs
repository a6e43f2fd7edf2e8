namespace SollaRix.Server.Contract.Infrastructure.Experiments;

/// <summary>
/// Short key under which a property is written to structured logs (e.g. "ece" for the experiment
/// execution id), so log lines stay short.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class LogPropertyKeyAttribute : Attribute
{
    public LogPropertyKeyAttribute(string key)
    {
        Key = key;
    }

    public string Key { get; }
}
