using FleetApp.Core.Interfaces;
using Phone;
using TK.CustomMap;
using Xamarin.Forms;

namespace FleetApp.Head
{
    /// <summary>
    /// The program's start, in the role of a platform project: it registers the platform's
    /// services and hands the app to the stand-in phone.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var screen = Start())
            {
                Handset.RunConsole(screen);
            }
        }

        public static Screen Start()
        {
            DependencyService.Register<ILocalize, Localize>();
            // The map renderer: a map shows as its type, region and pins.
            Handset.Describe<TKCustomMap>(map => map.ToString());
            return Handset.Start(() => new App(new PlatformInitializer()));
        }
    }
}
