namespace VelvaTo.Core.Interfaces.API
{
    /// <summary>
    /// Marks the Web API controller a provider declares for this route.
    /// </summary>
    public interface IUXViewsController
    {
    }
}
