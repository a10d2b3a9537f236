/*
 * Declares the pre-authorisation contract a payment integration implements: authorise, or manually
 * authorise with a known code, then capture or void, with status lookups keyed by invoice.
 */
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Models.TPAs;

namespace JaldaZo.FenviNex.Sage.Machines
{
    public interface IPreAuthPDQ
    {
        /// <summary>
        /// The trailing parameters are optional, so callers can leave out the invoice, stored card
        /// token, partial approval flag and untyped transaction object.
        /// </summary>
        PreAuthResult Authorize(TPAsSettingsModel settings, int amount, int taxAmount, string tillID, string salesman,
            string invoice = null, string cardToken = null, bool allowPartialApproval = false, object transaction = null);

        PreAuthResult ManualAuthorize(TPAsSettingsModel settings, int amount, int taxAmount, string tillID, string salesman,
            string invoice, string authorizationCode, string cardToken = null);

        PreAuthResult Capture(TPAsSettingsModel settings, int amount, string tillID, string salesman, string invoice,
            string cardToken);

        bool VoidAuthorization(TPAsSettingsModel settings, string invoice);

        PreAuthResult GetAuthorizationStatus(TPAsSettingsModel settings, string invoice);
    }
}
