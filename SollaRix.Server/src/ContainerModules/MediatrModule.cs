/*
 * Registers the MediatR mediator as a singleton and scans the executing assembly plus each
 * assembly it directly references for request and notification handlers. Every closed handler type
 * found is registered as a singleton under all its implemented interfaces.
 */
using Autofac;
using SollaRix.Server.Extensions;
using MediatR;
using System.Linq;
using System.Reflection;

namespace SollaRix.Server.ContainerModules
{
#pragma warning disable IDE1006 // Naming Styles
    public class MediatrModule : Autofac.Module
#pragma warning restore IDE1006 // Naming Styles
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Assembly.Load pulls in each direct reference, framework assemblies included;
            // assemblies referenced only indirectly are not scanned.
            var thisAssemblyFiles = Assembly.GetExecutingAssembly().GetReferencedAssemblies()
                                            .Select(Assembly.Load)
                                            .ToList();

            thisAssemblyFiles.Add(Assembly.GetExecutingAssembly());

            var assemblies = thisAssemblyFiles.ToArray();

            builder.RegisterType<Mediator>()
                   .As<IMediator>().GlobalAutofacRegistrationModifications().SingleInstance();

            // MediatR 12 takes its handlers from the container's IServiceProvider, which the
            // Autofac host registers; it needs no ServiceFactory any more.

            var typesToRegister = new[] { typeof(IRequestHandler<,>), typeof(INotificationHandler<>) };
            foreach (var type in typesToRegister)
                builder.RegisterAssemblyTypes(assemblies)
                    .Where(item => !item.IsAssignableTo<Microsoft.Extensions.Hosting.IHostedService>())
                .AsClosedTypesOf(type).AsImplementedInterfaces()
                    .SingleInstance();
        }
    }
}
