namespace VelvaTo.Core.Interfaces
{
    /// <summary>
    /// The app's settings kept in its database.
    /// </summary>
    public interface ISettingsController
    {
    }
}
