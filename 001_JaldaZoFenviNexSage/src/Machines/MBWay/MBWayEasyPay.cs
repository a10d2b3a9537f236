/*
 * Sends a single MB WAY payment order to the EasyPay API and blocks, polling the order's status,
 * until it is paid, fails, is cancelled or a two-minute window passes. RequestPayment puts the
 * account id and API key into the shared _passData dictionary and clears _token. It then posts the
 * serialized order through the SmartApp HTTP helper and keeps the returned order id in _token, so
 * RequestCancel can send a DELETE for that order. The POST, each status GET and the DELETE all go
 * to the same endpoint with the same credentials, JSON content type and TLS 1.2. The hardware
 * properties only supply display text and a logo from resources.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using VelvaTo.Core.Interfaces;
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.Machines.MBWay.easypay;
using Newtonsoft.Json;
using JaldaZo.FenviNex.Sage.Interfaces;

namespace JaldaZo.FenviNex.Sage.Machines.MBWay
{
    public class MBWayEasyPay : IMBWay, IHardware
    {
        public const string _EasyPayURI = "https://api.easypay.pt/";

        /// <summary>
        /// Its HttpUtility carries every request, so this must be set before RequestPayment or
        /// RequestCancel is called.
        /// </summary>
        ISmartApp _smartApp;

        /// <summary>
        /// Id of the order created by the latest successful POST; while it is empty, RequestCancel
        /// returns without sending anything.
        /// </summary>
        string _token = string.Empty;
        /// <summary>
        /// Overwritten by each RequestPayment and passed with every request, so RequestCancel uses
        /// the credentials of the latest payment attempt.
        /// </summary>
        Dictionary<string, string> _passData = new Dictionary<string, string>();

        public MBWayEasyPay(ISmartApp smartApp)
        {           
            this.SmartApp = smartApp;
        }

        #region IHardware
        /// <summary>
        /// Reuses the localized brand string, so the id follows whatever text the resource holds.
        /// </summary>
        public string HardwareID
        {
            get
            {
                return HardwareBrand;
            }
        }

        public string HardwareType
        {
            get
            {
                return SmartResourceManager.Get(SmartAppID.FenviNex, "HW_TYPE");
            }
        }

        public string HardwareBrand
        {
            get
            {
                return SmartResourceManager.Get(SmartAppID.FenviNex, "HW_MBWAY_EASYPAY");
            }
        }

        public string HardwareModel
        {
            get
            {
                return "";
            }
        }

        public Bitmap HardwareLogo
        {
            get
            {
                return Properties.Resources.MBWay;
            }
        }

        #endregion
        /// <summary>
        /// Instance of SmartApp
        /// </summary>
        public ISmartApp SmartApp
        {
            get
            {
                return this._smartApp;
            }
            set
            {
                this._smartApp = value;
            }
        }

        /// <summary>
        /// Request transaction to device
        /// </summary>
        public PaymentResponseModel RequestPayment(
                                                   string MBWayKey,
                                                   string AccountID, 
                                                   string ReceiverAccountID,
                                                   string TransactionAmount,
                                                   Models.Customer Customer,
                                                   string Reference,
                                                   string Description,
                                                   bool isTest,
                                                   string ExtraData)
        {
            PaymentResponseModel result = new PaymentResponseModel();
            //list
            _passData["AccountId"] = AccountID;
            _passData["apiKey"] = MBWayKey;

            // Cleared before the POST so that a failed POST leaves no id. The RequestCancel in the
            // else branch then returns at once instead of cancelling an earlier order.
            _token = string.Empty;

            EasyPaySingle order = new EasyPaySingle();
            order.type = "single";

            // expiration date
            DateTime expDate = DateTime.Now.AddMinutes(2);

            // expDate also bounds the polling loop below. For example, a request made at 10:00:00
            // expires at "… 10:02:00", and polling stops once the clock passes that time.
            order.expiration_time = expDate.ToString("yyyy-MM-dd HH:mm:ss");

            order.customer = new easypay.Customer();
            order.customer.name = Customer.OrganizationName;
            order.customer.email = string.IsNullOrEmpty(Customer.Email) ? string.Empty : Customer.Email;
            order.customer.phone = Customer.MobileTelephone1;

            order.customer.phone_indicative = "";
            order.customer.fiscal_number = "";
            order.customer.key = "";
            order.customer.language = "pt-pt";

            order.currency = "EUR";
            order.key = Reference;
            // double.Parse follows the current culture and throws FormatException on non-numeric
            // text; nothing here catches it, so it leaves RequestPayment.
            order.value = double.Parse(TransactionAmount);

            order.method = "mb_direct";

            order.capture = new Capture();
            order.capture.transaction_key = Reference;
            order.capture.capture_date = DateTime.Now.AddMinutes(2).ToString("yyyy-MM-dd HH:mm:ss");
            order.capture.account = new Account();
            order.capture.account.id = ReceiverAccountID;
            order.capture.descriptive = Description;

            //send
            EasyPaySingleResponse response;
            string code;
            string responseMsg;
            // A true return means the POST succeeded and response was filled; on false, code and
            // responseMsg describe the failure and are copied into the result.
            if (this.SmartApp.HttpUtility.EXECUTE<EasyPaySingleResponse>(EasyPayWebRequest.IP_ADDRESS, string.Empty, "POST", JsonConvert.SerializeObject(order), this._passData, out response, out code, out responseMsg, string.Empty, "application/json", 1200, SecurityProtocolType.Tls12))
            {
                bool status = false;
                _token = response.id;

                // The loop ends on "paid", on a break, or once expDate has passed. Only "waiting"
                // pauses 500 ms, so at most about 240 waiting polls fit into the two minutes. If
                // the deadline has already passed, the loop never runs and the result keeps its
                // default values.
                while (!status && expDate >= DateTime.Now)
                {
                    EasyPaySingleDetailResponse multibancoResponse;
                    string detailCode;
                    string detailMessage;
                    this.SmartApp.HttpUtility.EXECUTE<EasyPaySingleDetailResponse>(EasyPayWebRequest.IP_ADDRESS + "?id=" + response.id, string.Empty, "GET", string.Empty, this._passData, out multibancoResponse, out detailCode, out detailMessage, string.Empty, "application/json", 1200, SecurityProtocolType.Tls12);

                    // A null detail means the status GET failed; the order is cancelled and the
                    // GET's own code and message are reported.
                    if (multibancoResponse == null)
                    {
                        RequestCancel();
                        result.Code = detailCode;
                        result.CodeDescription = detailMessage;
                        result.Success = false;
                        break;
                    }

                    status = false;

                    switch (multibancoResponse.payment_status)
                    {
                        case "paid":
                            {
                                status = true;
                                break;
                            }
                        case "cancelled":
                            {
                                RequestCancel();
                                status = false;
                                break;
                            }
                        case "waiting":
                            {
                                System.Threading.Thread.Sleep(500);
                                break;
                            }
                        case "failed":
                            {
                                status = false;
                                break;
                            }
                    }

                    // Code receives the order value, not a status code, and CodeDescription
                    // receives the payment status. A timeout while "waiting" therefore returns
                    // "waiting" with Success false.
                    result.Code = multibancoResponse.value.ToString();
                    result.CodeDescription = multibancoResponse.payment_status;
                    result.Success = status;

                    // "failed" and "cancelled" end polling at once. A status not listed in the
                    // switch leaves status false, and the loop polls again.
                    if (multibancoResponse.payment_status == "failed" || multibancoResponse.payment_status == "cancelled") break;
                }

                return result;
            }
            else
            {
                RequestCancel();
                result.Code = code;
                result.CodeDescription = responseMsg;
                result.Success = false;
                return result;
            }

        }

        public bool RequestRefund(int transactionAmount, string phoneNumber, object transaction, ref bool exit)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Cancel payment request
        /// </summary>
        public void RequestCancel()
        {
            // Also covers a payment whose POST never returned an id.
            if (string.IsNullOrWhiteSpace(_token))
                return;

            string response;
            string responseCode;
            string responseMessage;
            this.SmartApp.HttpUtility.EXECUTE<string>(EasyPayWebRequest.IP_ADDRESS + "?id=" + _token, string.Empty, "DELETE", string.Empty, this._passData, out response, out responseCode, out responseMessage, string.Empty, "application/json", 1200, SecurityProtocolType.Tls12);
        }

    }
}
