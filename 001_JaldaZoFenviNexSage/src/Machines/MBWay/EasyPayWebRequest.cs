namespace JaldaZo.FenviNex.Sage.Machines.MBWay
{
    public static class EasyPayWebRequest
    {
        // Endereço do serviço easypay (definível, para apontar a outro servidor)
        public static string IP_ADDRESS { get; set; } = MBWayEasyPay._EasyPayURI;
    }
}
