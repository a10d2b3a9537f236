namespace VelvaTo.Core.Models
{
    /// <summary>
    /// The token the licence server returns on login.
    /// </summary>
    public class LicenseToken
    {
        public string Token { get; set; }
    }
}
