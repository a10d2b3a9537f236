/*
 * Fixed Portuguese (Portugal) texts for messages and labels; each property returns the same
 * literal on every read.
 */
namespace VelvaTo.Core.Localization
{
    /// <summary>
    /// The texts the apps show and log (pt-PT).
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// The text carries #app# as written; nothing here replaces it.
        /// </summary>
        public static string ErrorAppLicenseNotFound => "Não foram encontradas as definições de licença da aplicação #app#";
        public static string ErrorConfigInvalid => "Configuração inválida";
        public static string ErrorInvalidJSONFormat => "O pedido não tem um JSON válido";
        public static string ErrorInvalidNumber => "O valor tem de ser um número positivo";
        public static string InfoConfig => "Configuração";
        public static string InfoConfigSaveWithSucess => "Configuração gravada com sucesso";
        public static string InfoControllerNotFoundProvidedTableName => "Não existe nenhuma tabela ou vista com o nome indicado";
        public static string InfoDelete => "Apagar";
        public static string InfoEmptyLicense => "O servidor de licenças não devolveu nenhuma licença";
        public static string InfoLicense => "licença";
        public static string InfoLicenseNotValid => "A licença não é válida";
        /// <summary>
        /// This text is a fragment: it starts in lower case and ends with a colon, so it only reads
        /// as part of a longer message.
        /// </summary>
        public static string InfoNotExistOnLicense => "não existe na licença. Módulos licenciados:";
        public static string InfoTheModel => "O módulo";
        public static string InfoVerify => "Verificar";
        public static string InfoVerifyLicenseAddon => "Verifique a licença do addon";
        public static string LabelFile => "Ficheiro";
        public static string LabelID => "ID";
    }
}
