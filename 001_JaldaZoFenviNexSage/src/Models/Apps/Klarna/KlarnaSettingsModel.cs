/*
 * Adds the buy-now-pay-later provider's API URL, username, password and contact email to the base
 * TPA settings.
 */
using JaldaZo.FenviNex.Sage.Models.TPAs;

namespace JaldaZo.FenviNex.Sage.Models.Apps.Klarna
{
    public class KlarnaSettingsModel : TPAsSettingsModel
    {
        public const string _url = "https://api.klarna.com";
        public const string _username = "<KLARNA_USERNAME>";
        public const string _password = "<KLARNA_PASSWORD>";
        public const string _email = "contact@merchant.example";

        /// <summary>
        /// These defaults repeat the constants' text instead of referring to them, so a changed
        /// constant does not change them.
        /// </summary>
        public string URL { get; set; } = _url;
        public string Username { get; set; } = _username;
        public string Password { get; set; } = _password;
        public string Email { get; set; } = _email;
    }
}
