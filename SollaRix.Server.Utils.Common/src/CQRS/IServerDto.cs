namespace SollaRix.Server.Utils.Common.CQRS;

/// <summary>
/// Marks the objects the server hands to its clients as query results.
/// </summary>
public interface IServerDto;
