/*
 * Subscribable single query whose result is the log level as a string, filed under System.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Logs;

[EntityInformation(Name = "System")]
public record GetLogLevelQuery() : ISubscribableSingleQuery<string>;
