/*
 * Record pairing an asynchronous aggregate-event handler with a target type name.
 */
using System;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Readmodel.Subscriptions.AggregateSubscriptions;

public record SubscriptionRegistration(Func<IAggregateEvent, Task> Action, string TargetType);
