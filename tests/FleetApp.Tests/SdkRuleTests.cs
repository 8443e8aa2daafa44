/*
 * Checks the SDK's own rules: trimming of sign-in values, how the token is built, how URL parts
 * are joined, how a refused call surfaces and how a position's speed is read. Only the
 * wrong-password test needs the fixture server. The others call SDK code directly.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using FleetApp.Sdk;
using FleetApp.Sdk.Dto.Objects;
using FleetApp.Sdk.Exceptions;
using FleetApp.Sdk.Implementations;
using FleetApp.Sdk.Parameters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FleetApp.Tests
{
    /// <summary>
    /// The SDK's own rules: token, URL joining, error surfacing and position parsing.
    /// </summary>
    public class SdkRuleTests : IClassFixture<FleetServerFixture>
    {
        private readonly FleetServerFixture _server;

        public SdkRuleTests(FleetServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void TokenIsLowerCaseHexHmacOfTrimmedLowerCaseNames()
        {
            var padded = new AuthenticationParams(" Co ", "User ", " pw ");
            // Company, username and password are trimmed when the params are built.
            Assert.Equal(("Co", "User", "pw"), (padded.Company, padded.Username, padded.Password));

            var token = new AuthenticationApi().CreateToken(padded);

            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("pw")))
            {
                // The expected token is HMAC-SHA256 keyed with the password over
                // "company:username" in lower case, written as lower-case hex.
                var expected = System.Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes("co:user"))).ToLowerInvariant();
                Assert.Equal(expected, token);
            }
            // Letter case of the names does not change the token.
            Assert.Equal(token, new AuthenticationApi().CreateToken(new AuthenticationParams("co", "user", "pw")));
        }

        [Fact]
        public void CombineJoinsWithOneSlashAndDropsBlanks()
        {
            // Slashes at a join become exactly one, and blank parts are skipped.
            Assert.Equal("a/b/c", UrlHelper.Combine("a/", "/b", " ", "c"));
            Assert.Equal("http://127.0.0.1:5080/Fleet/login", UrlHelper.Combine("http://127.0.0.1:5080/Fleet/", "login"));
            // The outer leading and trailing slashes are kept, a doubled slash collapses, and a
            // null part is skipped.
            Assert.Equal("/a/b/", UrlHelper.Combine("/a//", null, "b/"));
            // No parts, or a single null, gives an empty string.
            Assert.Equal(string.Empty, UrlHelper.Combine());
            Assert.Equal(string.Empty, UrlHelper.Combine(null));
        }

        [Fact]
        public async Task WrongPasswordSurfacesAs403WithItsContent()
        {
            var refused = await Assert.ThrowsAsync<HttpResponseException>(() => _server.SignIn("Demo", "fuld", "forkert"));
            Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);
            var content = JObject.Parse(refused.Content);
            // The body repeats the status as Status_Code and carries a non-empty Error_message.
            Assert.Equal(403, (int)content["Status_Code"]);
            Assert.False(string.IsNullOrEmpty((string)content["Error_message"]));
        }

        [Fact]
        public void PositionSpeedFillsBothSpeedProperties()
        {
            var position = JsonConvert.DeserializeObject<PositionObject>(
                "{\"Lat\":55.6761,\"Lon\":12.5683,\"TimeStamp\":\"2026-12-02 07:38:54\",\"Speed\":87,\"ModulId\":100101}");
            Assert.Equal(87, position.Speed);
            Assert.Equal(87, position.SpeedKmPerHour);
            Assert.True(position.IsMoving);
        }
    }
}
