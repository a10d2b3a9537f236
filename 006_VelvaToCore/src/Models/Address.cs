namespace VelvaTo.Core.Models
{
    /// <summary>
    /// A customer's Address as the database program keeps it.
    /// </summary>
    public class Address
    {
    }
}
