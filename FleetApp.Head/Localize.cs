/*
 * Implements ILocalize on the process culture: it reads the current UI culture and sets both
 * culture and UI culture.
 */
using System.Globalization;
using System.Threading;
using FleetApp.Core.Interfaces;

namespace FleetApp.Head
{
    /// <summary>
    /// The platform's locale: the process's culture.
    /// </summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            return CultureInfo.CurrentUICulture;
        }

        public void SetLocale(CultureInfo ci)
        {
            // Sets the defaults for new threads and also the calling thread's own cultures, so the
            // change holds on this thread too.
            CultureInfo.DefaultThreadCurrentCulture = ci;
            CultureInfo.DefaultThreadCurrentUICulture = ci;
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
