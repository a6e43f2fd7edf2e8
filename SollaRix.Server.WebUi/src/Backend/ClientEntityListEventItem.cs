/*
 * Immutable record pairing an entity's type name and Guid with an IServerDto value.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.WebUi.Backend;

public record ClientEntityListEventItem(string EntityType, Guid EntityId, IServerDto Value);
