/*
 * Checks network reachability by opening two configured test URLs, and checks whether a string has
 * the dotted four-part IPv4 form.
 */
using System.Linq;
using System.Net;

namespace JaldaZo.FenviNex.Sage.Utilities
{
    public static class Connectivity
    {
        /// <summary>
        /// Any exception, whether from a malformed URL or a failed request, yields false; success
        /// only requires that the response stream opens.
        /// </summary>
        private static bool CheckUrl(string url)
        {
            try
            {
                using (var client = new WebClient())
                {
                    using (client.OpenRead(url))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Both URLs are always probed, one after the other, and the result is true only when both
        /// open.
        /// </summary>
        public static bool Check()
        {
            var isActioGroupOnline = CheckUrl(KeyCollection.Ts_TestUrl_ActioGroup);
            var isWeChatPayOnline = CheckUrl(KeyCollection.Ts_TestUrl_WeChat);

            return isActioGroupOnline && isWeChatPayOnline;
        }

        public static bool ValidateIPv4(string ipString)
        {
            if (string.IsNullOrWhiteSpace(ipString)) return false;

            var splitValues = ipString.Split('.');
            if (splitValues.Length != 4) return false;

            return splitValues.All(r => byte.TryParse(r, out _));
        }
    }
}
