/*
 * Backs the login form: it copies the logged-on account from the authentication service into
 * Company, Username, Password and RememberMe, both at construction and whenever the service raises
 * AuthChanged. Authenticate either reuses the stored account, when its token still fits the
 * entered details, or runs a full sign-in, and in both cases reports AccountIsValid. The
 * AuthChanged subscription made in the constructor is removed in Dispose.
 */
using System;
using System.Threading.Tasks;
using FleetApp.Core.Helpers;
using FleetApp.Core.Interfaces.Services;
using FleetApp.Core.Models;

namespace FleetApp.Core.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private readonly IAuthenticationService _authService;
        private string _company;
        private string _username;
        private string _password;
        private bool _rememberMe;

        public LoginViewModel(IAuthenticationService authService)
        {
            _authService = authService;
            _authService.AuthChanged += AuthService_AuthChanged;
            if (_authService?.LoggedOnAccount != null)
                SetCredentials();
            PageTitle = "PageLoginName";
        }

        public string AppVersionString => $"{AssemblyHelper.AppVersion}";

        private void AuthService_AuthChanged(object sender, AccountModel e)
        {
            SetCredentials();
        }

        private void SetCredentials()
        {
            Company = _authService.LoggedOnAccount.Company;
            Username = _authService.LoggedOnAccount.Username;
            // The password and the RememberMe flag are copied only when the account asked to be
            // remembered.
            if (!_authService.LoggedOnAccount.RememberMe) return;
            Password = _authService.LoggedOnAccount.Password;
            RememberMe = _authService.LoggedOnAccount.RememberMe;
        }

        /// <summary>
        /// Each setter returns early on an equal value, so filling in from the account raises no
        /// event for fields that did not change.
        /// </summary>
        public string Company
        {
            get { return _company; }
            set
            {
                if (_company == value) return;
                _company = value;
                OnPropertyChanged("Company");
            }
        }

        public string Username
        {
            get { return _username; }
            set
            {
                if (_username == value) return;
                _username = value;
                OnPropertyChanged("Username");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (_password == value) return;
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        public bool RememberMe
        {
            get { return _rememberMe; }
            set
            {
                if (_rememberMe == value) return;
                _rememberMe = value;
                OnPropertyChanged("RememberMe");
            }
        }

        public async Task<bool> Authenticate()
        {
            // The shortcut needs all three: a stored API key, a token the service accepts for the
            // entered company, user and password, and an account that is not multi-user; the
            // entered values and RememberMe are then written into the stored account, which is
            // restored rather than signed in again.
            if (!string.IsNullOrEmpty(_authService.LoggedOnAccount?.ApiKey) &&
                _authService.TokenIsValid(_authService.LoggedOnAccount.AuthToken, Company, Username, Password) && !IsMultiUser())
            {
                _authService.LoggedOnAccount.Company = Company;
                _authService.LoggedOnAccount.Username = Username;
                _authService.LoggedOnAccount.Password = Password;
                _authService.LoggedOnAccount.RememberMe = RememberMe;
                await _authService.RestoreFromAccount(_authService.LoggedOnAccount);
                return _authService.AccountIsValid();
            }

            // Any other case, including no logged-on account, goes through a full sign-in with the
            // entered details.
            await _authService.Authenticate(Company, Username, Password, RememberMe);
            return _authService.AccountIsValid();
        }

        public bool IsMultiUser()
        {
            return RightsHelper.IsMultiUser(_authService.LoggedOnAccount);
        }

        public bool CheckModuleId()
        {
            return RightsHelper.CheckModuleId(_authService.LoggedOnAccount);
        }

        public override void Dispose()
        {
            // Unsubscribing drops the service's reference to this object, which the event handler
            // would otherwise keep alive as long as the service lives.
            _authService.AuthChanged -= AuthService_AuthChanged;
            base.Dispose();
        }

        public bool IsMissingLoginDetails()
        {
            // RememberMe is not checked; any of the three texts being null or empty counts as
            // missing.
            return string.IsNullOrEmpty(Company) || string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password);
        }
    }
}
