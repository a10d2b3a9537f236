/*
 * Top-level container whose result list holds Shift4TransactionResult entries; the constructor
 * does not create the list, so it stays null until assigned.
 */
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4TransactionResponse
    {
        private List<Shift4TransactionResult> _result;
        public Shift4TransactionResponse()
        {
        }

        public List<Shift4TransactionResult> result
        {
            get => this._result;
            set => this._result = value;
        }
    }
}
