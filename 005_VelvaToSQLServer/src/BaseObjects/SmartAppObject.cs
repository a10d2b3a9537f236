/*
 * Gives derived classes a SmartApp property that reads the shared instance held by UnityController
 * on every access.
 */
using VelvaTo.SQLServer.Controllers;
using VelvaTo.SQLServer.Interfaces;

namespace VelvaTo.SQLServer.BaseObjects
{
    public class SmartAppObject
    {
        public ISmartApp SmartApp
        {
            get
            {
                return UnityController.SmartApp;
            }
        }
    }
}
