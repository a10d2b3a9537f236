namespace VelvaTo.Core.Models
{
    /// <summary>
    /// A customer's PartyAuthorization as the database program keeps it.
    /// </summary>
    public class PartyAuthorization
    {
    }
}
