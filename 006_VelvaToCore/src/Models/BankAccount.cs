namespace VelvaTo.Core.Models
{
    /// <summary>
    /// A customer's BankAccount as the database program keeps it.
    /// </summary>
    public class BankAccount
    {
    }
}
