namespace VelvaTo.Core.Interfaces
{
    /// <summary>
    /// A user interface component that loads its data from the app.
    /// </summary>
    public interface ISmartAppComponent
    {
    }
}
