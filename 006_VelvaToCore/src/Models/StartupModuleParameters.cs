namespace VelvaTo.Core.Models
{
    /// <summary>
    /// The parameters a startup module is initialized with.
    /// </summary>
    public class StartupModuleParameters
    {
        public bool Offline { get; set; }
        public string JsonOffline { get; set; }
        public bool CreatePOSFunctions { get; set; }
        public string WorkstationID { get; set; }
        public string InitializeDatabaseScript { get; set; }
    }
}
