namespace VelvaTo.Core.Classes
{
    /// <summary>
    /// Default texts of the hardware integrations.
    /// </summary>
    public static class DefaultHardwareStrings
    {
        public static string ReasonError => "Não foi possível ligar ao terminal de pagamento";
    }
}
