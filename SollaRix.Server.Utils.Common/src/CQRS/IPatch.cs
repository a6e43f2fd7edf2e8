namespace SollaRix.Server.Utils.Common.CQRS;

/// <summary>
/// A partial change of an entity that is sent to subscribers instead of the whole entity.
/// </summary>
public interface IPatch;
