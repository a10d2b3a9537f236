using System.Collections.Generic;

namespace VelvaTo.Core.Interfaces
{
    /// <summary>
    /// The controllers of a provider's database: one per table (UXTables) and per view (UXViews) whose name starts with ux.
    /// </summary>
    public interface ISageControllers
    {
        List<IUXBaseController> UXTables { get; }
        List<IUXBaseController> UXViews { get; }
    }
}
