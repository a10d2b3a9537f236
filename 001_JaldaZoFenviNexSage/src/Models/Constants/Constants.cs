namespace JaldaZo.FenviNex.Sage.Models.Constants
{
    public static class Features
    {
        // Nomes das propriedades JSON que identificam o tipo e o provedor de um perfil
        public const string SD_Features_ProviderType = "ProviderType";
        public const string SD_Features_Provider = "ProviderID";

        public const string SD_Features_DefaultCurrency = "EUR";
    }
}
