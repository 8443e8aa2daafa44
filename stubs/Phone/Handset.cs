// Stands in for the phone itself and for Forms.Init: sets up the platform, starts the app on a UI
// thread, and runs the console where a person reads the screen and types commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>Starts apps on the stand-in phone.</summary>
    public static class Handset
    {
        public const string Help = "Commands: tap TEXT | doubletap TEXT | type PLACEHOLDER VALUE | toggle TEXT | back | drawer | tab N | quit (an empty line shows the screen again).";

        public const string Legend = "<x> button or option, {x} tappable text, > list row, ## group header, [hint: text] entry (tapped or typed into by its hint, or without one by the label beside it), (on)/(off) switch.";

        private static readonly List<Func<View, string>> _describers = new List<Func<View, string>>();

        /// <summary>Sets up the platform (as Forms.Init does), starts a new UI thread, creates the app on
        /// it, sends it Start and returns its screen. Each call starts a fresh phone.</summary>
        public static Screen Start(Func<Application> createApp)
        {
            var ui = new UiThread();
            var services = new PlatformServices(ui);
            Device.PlatformServices = services;
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            // Forms keeps the first ticker for good; a new phone needs its own.
            Ticker.SetDefault(null);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            UserDialogs.Dialogs.Clear();
            var screen = new Screen(ui, services);
            ui.Start();
            try
            {
                screen.Invoke(() =>
                {
                    var app = createApp();
                    Application.Current = app;
                    app.SendStart();
                    screen.Attach(app);
                });
            }
            catch
            {
                screen.Dispose();
                throw;
            }
            return screen;
        }

        /// <summary>Tells the phone how to show a view it does not know (e.g. a map) as one line; null
        /// leaves the view to the phone.</summary>
        public static void Describe<T>(Func<T, string> describe)
            where T : View
        {
            lock (_describers)
            {
                _describers.Add(v => v is T view ? describe(view) : null);
            }
        }

        /// <summary>Reads commands (from stdin unless given) until quit or end of input, printing the
        /// screen once it has been still for a moment; then switches the phone off.</summary>
        public static void RunConsole(Screen screen, TextReader input = null, TextWriter output = null)
        {
            input = input ?? Console.In;
            output = output ?? Console.Out;
            output.WriteLine(Help + Environment.NewLine + Legend);
            try
            {
                while (screen.IsRunning)
                {
                    output.Write(Environment.NewLine + screen.WaitUntilStable(null, TimeSpan.FromSeconds(5)) + Environment.NewLine + "> ");
                    output.Flush();
                    try
                    {
                        if (!screen.Execute(input.ReadLine() ?? "quit"))
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        output.WriteLine("! " + ex.Message.Split('\n')[0].TrimEnd());
                    }
                }
            }
            finally
            {
                screen.Dispose();
            }
        }

        internal static string DescribeView(View view)
        {
            lock (_describers)
            {
                return _describers.Select(d => d(view)).FirstOrDefault(text => text != null);
            }
        }
    }
}
