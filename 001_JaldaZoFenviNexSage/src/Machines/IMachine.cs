/*
 * Hardware lifecycle contract extending IHardware. Receive and Release take integer amounts with
 * till, salesman and form context, and only Receive shares a ref exit flag with its caller.
 */
using System.Windows.Forms;

namespace JaldaZo.FenviNex.Sage.Machines
{
    public interface IMachine : IHardware
    {
        #region Methods

        bool Initialize();

        bool Connection();

        bool Receive(int transactionAmount, ref bool exit, string tillID, string salesman, Form transactionForm, object transaction);

        bool Release(int transactionAmount, string tillID, string salesman, Form transactionForm, object transaction);

        bool Cancel(object transaction);

        bool BackOffice(string accessLevel);

        bool Terminate();

        #endregion Methods
    }
}
