/*
 * One entry of Shift4TransactionResponse.result, holding the date and time, amount, card, clerk,
 * device, transaction details, server, receipt lines and taxFree data. The properties store and
 * return their fields unchanged. The constructor creates none of the nested objects and no receipt
 * list, so each stays null until assigned.
 */
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4TransactionResult
    {
        private string _dateTime;
        private Shift4Amount _amount;
        private Shift4CardResponse _card;
        private Shift4Clerk _clerk;
        private Shift4Device _device;
        private Shift4TransactionResponseInfo _transaction;
        private Shift4Server _server;
        private List<Shift4ReceiptItem> _receipt;
        private Shift4TaxFree _taxFree;
        public Shift4TransactionResult()
        {
        }

        /// <summary>
        /// Kept as text; nothing here parses it into a date or checks its format.
        /// </summary>
        public string dateTime
        {
            get => this._dateTime;
            set => this._dateTime = value;
        }

        public Shift4Amount amount
        {
            get => this._amount;
            set => this._amount = value;
        }

        public Shift4CardResponse card
        {
            get => this._card;
            set => this._card = value;
        }

        public Shift4Clerk clerk
        {
            get => this._clerk;
            set => this._clerk = value;
        }

        public Shift4Device device
        {
            get => this._device;
            set => this._device = value;
        }

        public Shift4TransactionResponseInfo transaction
        {
            get => this._transaction;
            set => this._transaction = value;
        }

        public Shift4Server server
        {
            get => this._server;
            set => this._server = value;
        }

        public List<Shift4ReceiptItem> receipt
        {
            get => this._receipt;
            set => this._receipt = value;
        }

        public Shift4TaxFree taxFree
        {
            get => this._taxFree;
            set => this._taxFree = value;
        }

        /// <summary>
        /// Follows the ShouldSerialize{Property} naming convention that Json.NET and XmlSerializer
        /// honor. Returning false makes those serializers leave taxFree out of their output every
        /// time, while reading the value in is unaffected.
        /// </summary>
        public bool ShouldSerializetaxFree() => false;
    }
}
