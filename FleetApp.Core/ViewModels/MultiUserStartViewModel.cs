/*
 * Drives the multi-user start page: the base timer starts in the constructor and runs until
 * Dispose cancels its token, GetVehicle looks up a device by VehicleId, and RegisterTrip registers
 * a trip for that device from StartDate.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Sdk.Dto.Objects;

namespace FleetApp.Core.ViewModels
{
    public class MultiUserStartViewModel : BaseMultiUserViewModel
    {
        private CancellationTokenSource Source { get; }

        public MultiUserStartViewModel(IAuthenticationService userService, IMultiUserService multiUserService) : base(userService, multiUserService)
        {
            Source = new CancellationTokenSource();
            TaskTimer(Source.Token, true);
            PageTitle = "PageMultiUserStartName";
        }

        public async Task RegisterTrip()
        {
            if (HasDevice)
            {
                // The call's result replaces MultiUserDevice; RegisterTrip does nothing while
                // HasDevice is false.
                MultiUserDevice = await TryTask(async () => await MultiUserService.RegisterTrip(MultiUserDevice.ModuleId.Value, VehicleId, StartDate.ToEpochSeconds().ToString()));
            }
        }

        public async Task GetVehicle()
        {
            MultiUserDevice = await TryTask(async () => await MultiUserService.GetDevice(VehicleId));
        }

        public override void Dispose()
        {
            // The source is cancelled before it is disposed, and only then does the base cleanup
            // run.
            Source.Cancel();
            Source.Dispose();
            base.Dispose();
        }
    }
}
