namespace SollaRix.Server.Utils.Common.ClassGeneration;

/// <summary>
/// Tells the generator tool which types to select (SelectionRegEx) and which members to write into
/// the class it annotates; it has no effect at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public sealed class GenerateClassAttribute : Attribute
{
    public string? GeneratorTool { get; set; }
    public Type? ClassType { get; set; }
    public Type? RequiredBaseClassType { get; set; }
    public string? SelectionRegEx { get; set; }
    public string? IncludeMethods { get; set; }
    public string? ExcludeMethods { get; set; }
}
