namespace SollaRix.Server.Tools;

/// <summary>
/// Holding internal version information
/// </summary>
public class InternalVersion
{
    /// <summary>
    /// Version Major
    /// </summary>
    public int Major { get; set; }
    
    /// <summary>
    /// Version Minor
    /// </summary>
    public int Minor { get; set; }
    
    /// <summary>
    /// Version Build
    /// </summary>
    public int Build { get; set; }
    
    /// <summary>
    /// Version Revision
    /// </summary>
    public int Revision { get; set; }
}
