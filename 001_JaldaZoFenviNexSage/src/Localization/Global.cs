/*
 * Holds the module's user-facing messages as Portuguese constant texts. Several of them are
 * composite format strings: ErrorAtPerformingTransaction takes two arguments, ErrorGeneric three,
 * and the two TPA amount messages one each.
 */
namespace JaldaZo.FenviNex.Sage.Localization
{
    /// <summary>
    /// Textos das mensagens do módulo FenviNex.
    /// </summary>
    public static class Global
    {
        public const string ProfileNotFound = "Perfil não encontrado.";
        public const string ProfileNotFoundForWorkstationID = "Não foi encontrado nenhum perfil para o posto.";
        /// <summary>
        /// Ends with a colon and has no placeholder, so the workstation identifier is appended
        /// after it rather than formatted into it.
        /// </summary>
        public const string PrinterNotFoundForWorkstationID = "Não foi encontrada nenhuma impressora para o posto:";
        public const string ErrorAtPerformingTransaction = "Erro ao efetuar a transação: {0} {1}";
        public const string ErrorOriginalTransactionNotFound = "Não foi encontrada a transação original.";
        public const string ErrorTerminalNoAnswerOutcomeUnknown = "O terminal não respondeu. O resultado da transação é desconhecido, verifique o terminal.";
        public const string ErrorTPATimeoutError = "O tempo de espera pela resposta do TPA esgotou.";
        public const string ErrorGeneric = "Erro: {0} Interno: {1} {2}";
        /// <summary>
        /// {TPAID} is a named token, not a numbered placeholder, so it is filled by replacing that
        /// token and not by index.
        /// </summary>
        public const string ErrorTerminalNotExist = "O terminal {TPAID} não existe.";
        public const string InformationExecuting = "A executar";
        public const string InformationConnected = "Ligado";
        public const string InformationConnecting = "A ligar";
        /// <summary>
        /// {0} is an amount in cents, as the text itself says.
        /// </summary>
        public const string TPAReceiveMessage = "Pagamento no TPA de {0} cêntimos";
        public const string TPAReleaseMessage = "Devolução no TPA de {0} cêntimos";
        public const string InfoNoTransactionLoaded = "Não existe nenhuma transação carregada.";
        public const string InfoNoTicketsRecordForTransaction = "Não existem talões guardados para a transação.";
        public const string InfoTicketsRecordFoundButEmptyForTransaction = "Os talões guardados para a transação estão vazios.";
        public const string InfoPrintSuccess = "Talões impressos com sucesso.";
    }
}
