namespace VelvaTo.Core.Models
{
    /// <summary>
    /// The body of a query request.
    /// </summary>
    public class QueryModel
    {
        public string Query { get; set; }
    }
}
