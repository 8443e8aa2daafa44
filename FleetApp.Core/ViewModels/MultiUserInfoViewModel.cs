/*
 * Runs the base class's timer while the multi-user info page needs it: StartTimer makes a fresh
 * cancellation source and passes its token to TaskTimer, and StopTimer cancels that token, doing
 * nothing if StartTimer never ran.
 */
using FleetApp.Core.Interfaces.Services;
using FleetApp.Core.Models;
using System.Threading;

namespace FleetApp.Core.ViewModels
{
    public class MultiUserInfoViewModel : BaseMultiUserViewModel
    {
        private CancellationTokenSource Source { get; set; }
        public MultiUserInfoViewModel(IAuthenticationService userService, IMultiUserService multiUserService) : base(userService, multiUserService)
        {
            PageTitle = "PageMultiUserInfoName";
        }

        public void StartTimer()
        {
            Source = new CancellationTokenSource();
            TaskTimer(Source.Token, false);
        }

        public void StopTimer()
        {
            Source?.Cancel();
        }
    }
}
