/*
 * Turns a failed HttpResponseMessage into a WebException that carries its status code, reason
 * phrase and body text.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace FleetApp.Sdk.Exceptions
{
    public class HttpResponseException : WebException
    {
        private HttpResponseException(HttpResponseMessage message) : base(message.ReasonPhrase)
        {
            StatusCode = message.StatusCode;
            Reason = message.ReasonPhrase;
        }

        public HttpStatusCode StatusCode { get; private set; }

        public string Reason { get; private set; }

        public string Content { get; private set; }

        /// <summary>
        /// The only way to build one, since the constructor is private. It reads the body
        /// asynchronously first and leaves Content null when the response has no content.
        /// </summary>
        public static async Task<HttpResponseException> CreateException(HttpResponseMessage message)
        {
            var content = message.Content != null ? await message.Content.ReadAsStringAsync() : null;
            return new HttpResponseException(message) { Content = content };
        }
    }
}
