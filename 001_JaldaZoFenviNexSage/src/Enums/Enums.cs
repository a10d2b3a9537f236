/*
 * Groups the module's enums inside a class named Enums, so callers qualify them twice, as in
 * Enums.Enums.ProviderType. Most members carry a DescriptionAttribute with display text, and
 * members without one have no text to read.
 */
using System.ComponentModel;

namespace JaldaZo.FenviNex.Sage.Enums
{
    public class Enums
    {
        public enum Provider
        {
            /// <summary>
            /// NoneOrFail is pinned to -1, so the members after it count up from 0: None is 0,
            /// EasypayMbWay is 1 and MockTPA is 11. Inserting a member mid-list renumbers every
            /// later one wherever the integer is stored.
            /// </summary>
            NoneOrFail = -1,
            [Description("<< Selecione o Provedor >>")]
            None,
            [Description("Easypay - MbWay")]
            EasypayMbWay,
            [Description("Ifthenpay - MBWay")]
            IfthenpayMBWay,
            [Description("VivaWallet - TPA")]
            VivaWalletTPA,
            [Description("Klarna - APP")]
            KlarnaAPP,
            [Description("Verifone - TPA")]
            VerifoneTPA,
            [Description("SIBS - TPA")]
            SibsTPA,
            [Description("NewNote - TPA")]
            NewNoteTPA,
            [Description("Petrotec - TPA")]
            PetrotecTPA,
            [Description("VerifoneSibs - TPA")]
            VerifoneSibsTPA,
            [Description("SIBS - MBWay")]
            SibsMBWay,
            [Description("Mock - TPA (Test Provider)")]
            MockTPA
        }

        /// <summary>
        /// No explicit values, so Success is 0 and is also the default value of any MockScenario
        /// field.
        /// </summary>
        public enum MockScenario
        {
            [Description("Successful payment")]
            Success,
            [Description("Payment declined by issuer")]
            Declined,
            [Description("Transaction timeout")]
            Timeout,
            [Description("Communication error")]
            CommunicationError,
            [Description("Provider unavailable")]
            ProviderUnavailable,
            [Description("Partial refund allowed")]
            PartialRefund,
            [Description("Duplicate transaction error")]
            DuplicateTransaction,
            [Description("Random intermittent failures")]
            RandomFailure
        }

        public enum ProviderType
        {
            [Description("MbWay")]
            MbWay = 1,
            [Description("TPAs")]
            TPAs = 2,
            [Description("APPs")]
            APPs = 3
        }
        public enum TpaPeriodState
        {
            /// <summary>
            /// As in Provider, -1 is taken first, which leaves Open at 0 and Close at 1.
            /// </summary>
            NoneOrFail = -1,
            [Description("Abertura de Periodo")]
            Open,
            [Description("Fecho de Periodo")]
            Close
        }
        public enum TicketKind
        {
            Merchant,
            Client
        }

        public enum PreAuthStatus
        {
        }

        public enum DefaultKeyboardMode
        {
            Numeric
        }
    }
}
