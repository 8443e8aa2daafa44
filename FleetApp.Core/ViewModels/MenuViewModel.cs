/*
 * Serves the menu page: permission checks and sign-out are both passed straight to the
 * authentication service, and the view model keeps no state besides its title.
 */
using System;
using System.Threading.Tasks;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Sdk.Enums;

namespace FleetApp.Core.ViewModels
{
    public class MenuViewModel : BaseViewModel
    {
        private readonly IAuthenticationService _authService;

        public MenuViewModel(IAuthenticationService authService)
        {
            _authService = authService;
            PageTitle = "PageMenuName";
        }

        public bool HasPermission(Rights rights)
        {
            return _authService.HasPermission(rights);
        }

        public async Task Deauthenticate()
        {
            await _authService.Deauthenticate();
        }
    }
}
