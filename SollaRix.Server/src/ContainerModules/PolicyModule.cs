/*
 * Registers one shared policy registry in Autofac, keyed by CommandPolicyEnum. Every policy waits
 * 200 ms times the attempt number between tries, and some keys share one policy instance. Callers
 * must ask for the type that was stored. RetryTransient, RetryPolicy and Resiliency hold async
 * policies; SECONDARY, MediumPolicy and ReadModelPolicy hold sync ones.
 */
using System.Collections;
using System.Net.Http;
using Autofac;
using Polly;
using Polly.Registry;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.MaterialTypes;

namespace SollaRix.Server.ContainerModules;

/// <summary>
/// The retry policies the event store, the read models and the controller HTTP connection look up
/// by <see cref="CommandPolicyEnum"/>.
/// </summary>
public class PolicyModule : Autofac.Module
{
    protected override void Load(ContainerBuilder builder)
    {
        // Linear back-off: three retries wait 200, 400 and 600 ms, 1.2 s in all, and ten retries
        // wait up to 2 s each, 11 s in all.
        static TimeSpan Wait(int attempt) => TimeSpan.FromMilliseconds(200 * attempt);

        // Retries on network failures and on 5xx answers, such as a 503, but a 404 is returned at
        // once.
        var http = Policy.Handle<HttpRequestException>()
            .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500)
            .WaitAndRetryAsync(3, Wait);
        // A read model that is built before the material types it names waits for them.
        var materialType = Policy.HandleResult<MaterialType>(type => type == null).WaitAndRetry(10, Wait);

        // MediumPolicy and ReadModelPolicy share the material-type policy. It retries only while
        // the result is null, returns the null after ten tries and does not handle exceptions.
        var registry = new CommandPolicyRegistry
        {
            [CommandPolicyEnum.RetryTransient] = Policy.Handle<Exception>().WaitAndRetryAsync(3, Wait),
            [CommandPolicyEnum.SECONDARY] = Policy.Handle<Exception>().WaitAndRetry(3, Wait),
            [CommandPolicyEnum.RetryPolicy] = http,
            [CommandPolicyEnum.Resiliency] = http,
            [CommandPolicyEnum.MediumPolicy] = materialType,
            [CommandPolicyEnum.ReadModelPolicy] = materialType
        };
        builder.RegisterInstance(registry).As<IPolicyRegistry<CommandPolicyEnum>>();
    }

    private sealed class CommandPolicyRegistry : IPolicyRegistry<CommandPolicyEnum>
    {
        private readonly Dictionary<CommandPolicyEnum, IsPolicy> _policies = new();

        public IsPolicy this[CommandPolicyEnum key]
        {
            // An unregistered key throws KeyNotFoundException. The setter replaces an entry, while
            // Add throws on a duplicate key.
            get => _policies[key];
            set => _policies[key] = value;
        }

        public int Count => _policies.Count;

        /// <summary>
        /// The cast throws when the stored policy is of another type, for example when a sync
        /// policy is requested under RetryPolicy; TryGet returns false instead.
        /// </summary>
        public TPolicy Get<TPolicy>(CommandPolicyEnum key) where TPolicy : IsPolicy => (TPolicy)_policies[key];

        public bool TryGet<TPolicy>(CommandPolicyEnum key, out TPolicy policy) where TPolicy : IsPolicy
        {
            var found = _policies.TryGetValue(key, out var value) && value is TPolicy;
            policy = found ? (TPolicy)value! : default!;
            return found;
        }

        public bool ContainsKey(CommandPolicyEnum key) => _policies.ContainsKey(key);

        public void Add<TPolicy>(CommandPolicyEnum key, TPolicy policy) where TPolicy : IsPolicy => _policies.Add(key, policy);

        public bool Remove(CommandPolicyEnum key) => _policies.Remove(key);

        public void Clear() => _policies.Clear();

        public IEnumerator<KeyValuePair<CommandPolicyEnum, IsPolicy>> GetEnumerator() => _policies.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
