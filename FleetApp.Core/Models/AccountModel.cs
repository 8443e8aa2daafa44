using System.Collections.Generic;
using FleetApp.Sdk.Dto.Objects;
using FleetApp.Sdk.Enums;

namespace FleetApp.Core.Models
{
    /// <summary>
    /// What sign-in returns and what is remembered between starts.
    /// </summary>
    public class AccountModel
    {
        public string Company { get; set; }

        public string Username { get; set; }

        /// <summary>
        /// Saved only when RememberMe is on.
        /// </summary>
        public string Password { get; set; }

        public bool RememberMe { get; set; }

        public string Name { get; set; }

        public string ApiKey { get; set; }

        public string AuthToken { get; set; }

        public List<Rights> Rights { get; set; } = new List<Rights>();

        /// <summary>
        /// The running shared-vehicle trip; its ModuleId is null when none runs.
        /// </summary>
        public MultiUserObject MultiUser { get; set; }
    }
}
