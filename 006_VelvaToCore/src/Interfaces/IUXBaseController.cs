using System;
using VelvaTo.Core.Utilities;

namespace VelvaTo.Core.Interfaces
{
    /// <summary>
    /// Reads and writes the rows of one ux table or view.
    /// </summary>
    public interface IUXBaseController
    {
        string EntityName { get; }
        Type Type { get; }
        SmartResponse Get(string whereClause = "");
        SmartResponse Post(object entity);
        SmartResponse Patch(object entity);
        SmartResponse Delete(long ID);
    }
}
