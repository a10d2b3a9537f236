namespace VelvaTo.Core.Models
{
    /// <summary>
    /// A customer's ContractList as the database program keeps it.
    /// </summary>
    public class ContractList
    {
    }
}
