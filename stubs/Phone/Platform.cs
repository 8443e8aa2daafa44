// Stands in for Xamarin.Forms' platform part (what Forms.Init sets up on a phone): platform
// services, the animation ticker, device info and the system styles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>Device.PlatformServices of the stand-in phone, an Android phone.</summary>
    internal sealed class PlatformServices : IPlatformServices
    {
        private readonly UiThread _ui;
        private readonly HashSet<Timer> _timers = new HashSet<Timer>();

        public PlatformServices(UiThread ui) => _ui = ui;

        /// <summary>Raised when the app asks to quit.</summary>
        public event Action QuitRequested;

        public bool IsInvokeRequired => !_ui.IsOnThread;

        /// <summary>
        /// Always Light, unlike Forms on Android, which follows the phone's night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _ui.Post(_ => action(), null);

        public Ticker CreateTicker() => new PhoneTicker(_ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            // A fixed table that ignores the element type and useOldSizes, both of which Forms on
            // Android takes into account.
            var sizes = new Dictionary<NamedSize, double> { [NamedSize.Micro] = 10, [NamedSize.Small] = 12, [NamedSize.Caption] = 12, [NamedSize.Medium] = 17, [NamedSize.Large] = 22, [NamedSize.Header] = 20, [NamedSize.Title] = 24 };
            return sizes.TryGetValue(size, out var value) ? value : 14;
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Gives an empty stream whatever the uri, where Forms downloads it.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());

        /// <summary>
        /// Forms gives the app its isolated storage here; this stub throws instead.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The stand-in phone has no isolated storage.");

        /// <summary>
        /// Only prints the uri; Forms on Android starts an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.Error.WriteLine($"(the phone would open {uri})");

        public void QuitApplication() => QuitRequested?.Invoke();

        /// <summary>
        /// Every view measures 100 x 40 here, whatever the constraints; Forms measures the native
        /// view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

        /// <summary>Calls back on the UI thread after each interval while the callback returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _ui.Post(__ =>
            {
                var again = false;
                try
                {
                    again = callback();
                }
                finally
                {
                    if (again && !_ui.IsStopped)
                    {
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        Forget(timer);
                    }
                }
            }, null));
            lock (_timers)
            {
                _timers.Add(timer);
            }
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Stops every timer (the phone is switched off).</summary>
        public void StopTimers()
        {
            lock (_timers)
            {
                foreach (var timer in _timers)
                {
                    timer.Dispose();
                }
                _timers.Clear();
            }
        }

        private void Forget(Timer timer)
        {
            timer.Dispose();
            lock (_timers)
            {
                _timers.Remove(timer);
            }
        }
    }

    /// <summary>Drives animations (ScaleTo and the like) at about 60 frames a second on the UI thread.</summary>
    internal sealed class PhoneTicker : Ticker
    {
        private readonly UiThread _ui;
        private Timer _timer;

        public PhoneTicker(UiThread ui) => _ui = ui;

        protected override void EnableTimer()
        {
            _timer?.Dispose();
            _timer = new Timer(_ =>
            {
                if (_ui.IsStopped)
                {
                    DisableTimer();
                }
                _ui.Post(__ => SendSignals(-1), null);
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>A 360 x 640 phone screen at 3 pixels a point.</summary>
    internal sealed class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>The system styles Forms asks for (Device.Styles), with no setters.</summary>
    internal sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey, Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
            {
                dictionary[key] = new Style(typeof(Label));
            }
            return dictionary;
        }
    }
}
