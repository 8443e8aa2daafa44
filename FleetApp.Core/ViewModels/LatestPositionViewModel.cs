/*
 * Shows the latest position of the selected device, or of all devices when none is selected, and
 * reloads it on a countdown. Load fetches positions through the position service, passes them to
 * SetItems, sets the page title, and starts the countdown if settings enable auto start.
 * StartTimer creates a cancellation source and runs a repeating task with a 999 ms interval that
 * decrements TimeUntilRefresh and calls Load once it drops below zero. StopTimer cancels that
 * source.
 */
using FleetApp.Core.Helpers;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Sdk.Dto;
using FleetApp.Sdk.Dto.Objects;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FleetApp.Core.ViewModels
{
    public sealed class LatestPositionViewModel : BasePositionViewModel
    {
        private bool _timerRunning;
        private int _timeUntilRefresh;

        public LatestPositionViewModel(IPositionService positionService, IAuthenticationService authService, ISettingsService settingsService)
            : base(positionService, authService, settingsService)
        {
            ResetPageTitle();
        }

        public bool AutoStartTimer
        {
            get { return SettingsService.Settings.AutoStartTimer; }
        }

        public async Task Load()
        {
            if(SelectedDevice != null)
            {
                PageTitle = SelectedDevice.Alias;
                var positionsDto = new PositionListDto();

                var positionDto = await this.TryTask(async () => await PositionService.GetPosition(SelectedDevice.ModuleId));

                // A single position is wrapped in a list so both branches feed SetItems the
                // same shape.
                positionsDto.Positions.Add(positionDto.PositionObject);

                SetItems(positionsDto);
                PageTitle = positionsDto.Positions.First().Alias;
            }
            else
            {
                PageTitle = "AllDevicesName";
                SetItems(await this.TryTask(async () => await PositionService.GetPositions()));
            }

            // The TimerRunning check keeps a reload triggered by the countdown, which calls Load,
            // from starting a second timer loop.
            if(!TimerRunning && AutoStartTimer)
            {
                StartTimer();
            }
        }

        public bool TimerRunning
        {
            get { return _timerRunning; }
            set
            {
                _timerRunning = value;
                OnPropertyChanged(nameof(TimerRunning));
                // TimeUntilRefreshString shows "Paused" while stopped, so its text depends on this
                // flag too.
                OnPropertyChanged(nameof(TimeUntilRefreshString));
            }
        }

        public void ResetTimer()
        {
            TimeUntilRefresh = SettingsService.Settings.MapRefreshInterval;
        }

        public int TimeUntilRefresh
        {
            get { return _timeUntilRefresh; }
            set
            {
                // Equal values return early, so no change notification is raised.
                if (value == _timeUntilRefresh)
                    return;

                _timeUntilRefresh = value;
                OnPropertyChanged(nameof(TimeUntilRefreshString));
            }
        }

        public string TimeUntilRefreshString
        {
            get
            {
                if(!TimerRunning)
                {
                    return "Paused";
                }

                // For example, 7 is shown as "07" and 120 as "120".
                return string.Format("{0:00}", TimeUntilRefresh);
            }
        }
        
        public Task TaskTimer(CancellationToken token)
        {
            return RepeatingTaskHelper.Run(async () =>
            {
                TimeUntilRefresh--;

                // With an interval of 30, ticks count 29 down to 0, and the 31st tick reaches -1,
                // resets to 30 and reloads. If the countdown starts at 0, the first tick reloads
                // at once.
                if (TimeUntilRefresh >= 0)
                    return;

                TimeUntilRefresh = SettingsService.Settings.MapRefreshInterval;

                await Load();
            }, TimeSpan.FromMilliseconds(999), token);
        }

        public void ToggleTimer()
        {
            if (TimerRunning)
            {
                StopTimer();
            }
            else
            {
                StartTimer();
            }
        }

        public void StartTimer()
        {
            TimerRunning = true;
            Source = new CancellationTokenSource();
            // The returned task is not awaited, so StartTimer returns while the loop keeps
            // running.
            TaskTimer(Source.Token);
        }

        public CancellationTokenSource Source { get; set; }

        public void StopTimer()
        {
            TimerRunning = false;
            // Source is null until StartTimer first runs, hence the null-conditional call.
            Source?.Cancel();
        }

        public override void ResetPageTitle()
        {
            PageTitle = "PagePositionName";
        }
    }
}
