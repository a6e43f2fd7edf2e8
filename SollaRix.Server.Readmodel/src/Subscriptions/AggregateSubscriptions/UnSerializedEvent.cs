/*
 * Carries one event in raw form: a version number, a Type, the payload as a byte array and a
 * stream name. The properties are settable and not checked.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Subjects;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using EventStore.ClientAPI;
using MediatR;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Registry;

namespace SollaRix.Server.Readmodel.Subscriptions.AggregateSubscriptions
{
    public class UnSerializedEvent
    {
        public long VersionNumber { get; set; }
        public Type Type { get; set; }
        public byte[] Data { get; set; }
        public string StreamName { get; set; }
    }
}
