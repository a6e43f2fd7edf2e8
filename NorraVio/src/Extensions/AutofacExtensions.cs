/*
 * Registers a settings type with Autofac so it is read from IConfiguration through GetSettings
 * when first resolved, then handed to an optional callback and shared as a single instance under
 * its own type and all its interfaces.
 */
using System;
using Autofac;
using Autofac.Builder;
using NorraVio.Extensions;
using Microsoft.Extensions.Configuration;

namespace NorraVio.Extensions
{
    public static class AutofacExtensions
    {
        public static IRegistrationBuilder<T, SimpleActivatorData, SingleRegistrationStyle>
            RegisterConfiguration<T>(
                this ContainerBuilder builder,
                Action<IComponentContext, T> onLoaded = null) where T : class
        {
            return builder.Register(i =>
                {
                    var settings = i.Resolve<IConfiguration>().GetSettings<T>();

                    // Because the registration is SingleInstance, this callback runs when the one
                    // shared instance is built.
                    onLoaded?.Invoke(i, settings);

                    return settings;
                })
                .AsSelf()
                .AsImplementedInterfaces()
                .SingleInstance();
        }
    }
}
