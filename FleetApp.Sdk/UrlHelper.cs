/*
 * Joins URL pieces with exactly one slash at each seam, keeping any leading slash on the first
 * piece and any trailing slash on the last.
 */
using System.Linq;

namespace FleetApp.Sdk
{
    public static class UrlHelper
    {
        public static string Combine(params string[] uriParts)
        {
            var result = string.Empty;

            if (uriParts == null || !uriParts.Any())
                return result;

            // Blank and null pieces are dropped before joining, so ("base", "", "login") gives
            // "base/login" with no double slash.
            uriParts = uriParts.Where(part => !string.IsNullOrWhiteSpace(part)).ToArray();

            if (!uriParts.Any())
                return result;

            char[] trimChars = {'\\', '/'};
            result = (uriParts[0] ?? string.Empty).TrimEnd(trimChars);

            for (var i = 1; i < uriParts.Count(); i++)
            {
                // Slashes and backslashes are trimmed on both sides of each seam, so ("base/",
                // "/login") gives "base/login".
                result = string.Format("{0}/{1}", result.TrimEnd(trimChars), (uriParts[i] ?? string.Empty).TrimStart(trimChars));
            }

            return result;
        }
    }
}
