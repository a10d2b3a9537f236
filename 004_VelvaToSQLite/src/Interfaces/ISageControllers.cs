/*
 * Controller set that adds restart access and the SQLite query controller to the core set.
 */
using VelvaTo.Core.Controllers;

namespace VelvaTo.SQLite.Interfaces
{
    public interface ISageControllers : VelvaTo.Core.Interfaces.ISageControllers
    {
        RestartController Restart { get; }
        VelvaTo.SQLite.Controllers.Sage.QueryController Query { get; }

    }
}
