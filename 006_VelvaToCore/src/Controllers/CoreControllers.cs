namespace VelvaTo.Core.Controllers
{
    /// <summary>
    /// The base of the controllers a data provider gathers for its database.
    /// </summary>
    public class CoreControllers
    {
    }
}
