namespace SollaRix.Server.Commands;

/// <summary>
/// Generates command executor
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class GenerateCommandExecutorAttribute : System.Attribute
{

}
