/*
 * Enumerates three kinds of change: a patch to an entity, an entity update, and a list update.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Threading.Channels;
using SollaRix.Server.Contract.Notifications.Events;
using SollaRix.Server.Utils.Common.CQRS;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Notifications;

public enum UpdateOperationType
{
    Patch,
    Update,
    ListUpdate
}
