/*
 * Base class that gives subclasses the shared app instance held by UnityController.
 */
using VelvaTo.SQLite.Controllers;
using VelvaTo.SQLite.Interfaces;

namespace VelvaTo.SQLite.BaseObjects
{
    public class SmartAppObject
    {
        public ISmartApp SmartApp { get { return UnityController.SmartApp; } }
        public SmartAppObject() { }
    }
}
