namespace VelvaTo.Core.Utilities
{
    /// <summary>
    /// The HTTP method of a request.
    /// </summary>
    public enum CustomHttpMethod
    {
        GET,
        POST,
        PUT,
        PATCH,
        DELETE
    }
}
