/*
 * Login inputs, normalized once when the object is constructed.
 */
namespace FleetApp.Sdk.Parameters
{
    public class AuthenticationParams
    {
        public string Company { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Trims all three values, so spaces around the password are dropped before hashing; a null
        /// argument throws a NullReferenceException.
        /// </summary>
        public AuthenticationParams(string company, string username, string password)
        {
            Company = company.Trim();
            Username = username.Trim();
            Password = password.Trim();
        }
    }
}
