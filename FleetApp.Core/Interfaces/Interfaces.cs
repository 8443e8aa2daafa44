using System.Globalization;
using System.Threading.Tasks;

namespace FleetApp.Core.Interfaces
{
    /// <summary>
    /// Brings back what the last run saved.
    /// </summary>
    public interface IConfig
    {
        /// <summary>
        /// True when a saved account came back signed in.
        /// </summary>
        Task<bool> RestoreAccount();

        Task RestoreSettings();
    }

    /// <summary>
    /// The platform's locale, registered in DependencyService by the platform project.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }

    public interface ILocation
    {
        double Latitude { get; set; }

        double Longitude { get; set; }
    }
}

namespace FleetApp.Core.Interfaces.Initialization
{
    /// <summary>
    /// The platform project registers its own services (such as IUserDialogs) in the container.
    /// </summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(Autofac.ContainerBuilder builder);
    }
}
