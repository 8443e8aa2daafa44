/*
 * Runs an async operation and turns any exception into an alert, returning default(T) instead of
 * rethrowing, so callers check the result rather than catch.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FleetApp.Sdk.Exceptions;

namespace FleetApp.Ui.Helpers
{
    public static class OperationHelper
    {
        /// <summary>
        /// Runs the operation. On failure it alerts the text given for the response's status, else
        /// defaultMsg (or the error's own message), under title, and returns default.
        /// </summary>
        public static async Task<T> TryTask<T>(IUserDialogs dialogs, Func<Task<T>> operation, string forbidden = null, string badRequest = null, string unauthorized = null, string notFound = null,
                                               string defaultMsg = null, string title = null)
        {
            try
            {
                return await operation();
            }
            catch (Exception ex)
            {
                // Message order is: the status-specific text, then defaultMsg, then the
                // exception's own message. For example, a 404 with notFound null and defaultMsg
                // "X" shows "X". Statuses outside the four cases keep defaultMsg.
                var message = defaultMsg;
                if (ex is HttpResponseException response)
                {
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.Forbidden: message = forbidden ?? message; break;
                        case HttpStatusCode.BadRequest: message = badRequest ?? message; break;
                        case HttpStatusCode.Unauthorized: message = unauthorized ?? message; break;
                        case HttpStatusCode.NotFound: message = notFound ?? message; break;
                    }
                }
                // Alert returns at once without waiting for the user, so the default result comes
                // back while the dialog is still open.
                dialogs.Alert(message ?? ex.Message, title);
                // Null for reference types, zero for numeric types.
                return default(T);
            }
        }
    }
}
