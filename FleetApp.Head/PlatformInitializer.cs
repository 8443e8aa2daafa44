using Acr.UserDialogs;
using Autofac;
using FleetApp.Core.Interfaces.Initialization;

namespace FleetApp.Head
{
    /// <summary>
    /// Registers what the platform provides in the app's container.
    /// </summary>
    public class PlatformInitializer : IPlatformInitializer
    {
        public void RegisterTypes(ContainerBuilder builder)
        {
            builder.RegisterInstance(UserDialogs.Instance).As<IUserDialogs>();
        }
    }
}
