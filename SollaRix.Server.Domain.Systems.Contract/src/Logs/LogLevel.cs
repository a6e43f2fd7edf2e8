/*
 * Log levels ordered from least to most severe, Verbose being zero.
 */
namespace SollaRix.Server.Domain.Systems.Contract.Logs;

public enum LogLevel
{
    Verbose,
    
    Debug,
    
    Information,
    
    Warning,
    
    Error,
    
    Fatal
}
