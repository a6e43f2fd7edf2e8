/*
 * Provides Autofac registration helpers. One helper registers a settings type built from
 * IConfiguration through GetSettings as a single shared instance, with an optional callback. The
 * other registers a component under every interface it implements, including parent interfaces,
 * which GetAllInterfaces gathers breadth-first without duplicates.
 */
using Autofac;
using Autofac.Builder;
using Microsoft.Extensions.Configuration;

namespace SollaRix.Server.Tools.Configurations
{
    public static class AutofacExtensions
    {
        public static IRegistrationBuilder<T, SimpleActivatorData, SingleRegistrationStyle> RegisterConfiguration<T>(this ContainerBuilder builder, Action<IComponentContext, T> onLoaded = null)
        where T : class
        => builder.Register<T>(i =>
        {
            // This lambda runs only when T is first resolved, and SingleInstance keeps that
            // result, so configuration is read once per container.
            var config = i.Resolve<IConfiguration>();
            var settings = config.GetSettings<T>();

            // The callback gets the same instance that is returned and shared.
            if (onLoaded != null)
                onLoaded(i, settings);

            return settings;
        })
        .SingleInstance();

        public static IRegistrationBuilder<T, TActivatorData, TRegistrationStyle> AsImplementedInterfacesIncludingBase<T, TActivatorData, TRegistrationStyle>(this IRegistrationBuilder<T, TActivatorData, TRegistrationStyle> builder)
        where T : class
        {
            // Each interface is added with As, so resolving any one of them gives this component.
            var interfaces = GetAllInterfaces(typeof(T));
            foreach (var i in interfaces)
            {
                builder.As(i);
            }

            return builder;
        }

        static IEnumerable<Type> GetAllInterfaces(Type type)
        {
            // Use a HashSet to track visited interfaces (to avoid duplicates).
            var visited = new HashSet<Type>();

            // Start with the directly implemented interfaces.
            var queue = new Queue<Type>(type.GetInterfaces());

            // Works breadth-first: the queue starts with the type's interfaces, and each newly
            // seen one is yielded and its parents are queued. If IB is both direct and a parent of
            // IA, its second dequeue fails visited.Add and is skipped.
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();

                // If we haven't visited this interface yet, yield it and process its parents.
                if (visited.Add(current))
                {
                    // Because of yield, this walk runs lazily when the foreach in
                    // AsImplementedInterfacesIncludingBase enumerates it.
                    yield return current;

                    // Enqueue the parent interfaces of the current one.
                    foreach (var parentInterface in current.GetInterfaces())
                    {
                        queue.Enqueue(parentInterface);
                    }
                }
            }
        }
    }
}
