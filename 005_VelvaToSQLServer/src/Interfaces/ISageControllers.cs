/*
 * Extends the core controller set with Restart and Query controllers typed to this layer's
 * controller classes.
 */
using VelvaTo.Core.Controllers;
using VelvaTo.SQLServer.Controllers.Sage;

namespace VelvaTo.SQLServer.Interfaces
{
    public interface ISageControllers : Core.Interfaces.ISageControllers
    {
        RestartController Restart { get; }

        QueryController Query { get; }
    }
}
