/*
 * Builds one Autofac container and wraps it, so the rest of the app gets its objects through
 * Resolve. The SDK API classes and the services are registered as single instances under every
 * interface they implement, so each service and the API it wraps are shared across the app. The
 * platform project then adds its own registrations. Last, a source lets any other concrete class,
 * such as a view model or page, be built on request with its constructor dependencies filled from
 * the container.
 */
using Autofac;
using Autofac.Core;
using Autofac.Features.ResolveAnything;
using FleetApp.Core.Interfaces.Initialization;
using FleetApp.Core.Services;
using FleetApp.Sdk.Implementations;

namespace FleetApp.Core.Initialization
{
    /// <summary>
    /// Builds the container: the SDK's APIs and the services as single instances, the platform's
    /// own registrations, and any other concrete class (view models, pages) made on request.
    /// </summary>
    public class Bootstrapper
    {
        private readonly IContainer _container;

        /// <summary>
        /// Private, so Initialize is the only way to get a Bootstrapper with a built container.
        /// </summary>
        private Bootstrapper(IContainer container)
        {
            _container = container;
        }

        public static Bootstrapper Initialize(IPlatformInitializer platform)
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<AuthenticationApi>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<DeviceApi>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<PositionApi>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<DrivingBookApi>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<MultiUserApi>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<AuthenticationService>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<DeviceService>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<PositionService>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<DrivingBookService>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<MultiUserService>().AsImplementedInterfaces().SingleInstance();
            // AsSelf is needed because Config's constructor asks for the concrete SettingsService.
            // As one single-instance registration, Config and every ISettingsService user get the
            // same object, so settings restored by Config are the ones the view models read.
            builder.RegisterType<SettingsService>().AsSelf().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<Config>().AsImplementedInterfaces().SingleInstance();
            // A null platform adds nothing. These come after the core registrations, so under
            // Autofac's last-registration-wins default a platform type for the same interface
            // takes precedence.
            platform?.RegisterTypes(builder);
            // Added after all explicit registrations, so it only serves classes not registered
            // above.
            builder.RegisterSource(new AnyConcreteTypeNotAlreadyRegisteredSource());
            return new Bootstrapper(builder.Build());
        }

        /// <summary>
        /// The parameters go to the resolved type's constructor, for values the container does not
        /// hold.
        /// </summary>
        public T Resolve<T>(params Parameter[] parameters)
        {
            return _container.Resolve<T>(parameters);
        }
    }
}
