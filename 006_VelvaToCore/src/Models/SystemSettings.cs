namespace VelvaTo.Core.Models
{
    /// <summary>
    /// The system settings of an app.
    /// </summary>
    public class SystemSettings
    {
    }
}
