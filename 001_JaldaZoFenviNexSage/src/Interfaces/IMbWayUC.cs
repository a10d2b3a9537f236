/*
 * Control contract with a _visible flag, workstation visibility toggling and a boolean workstation
 * validation.
 */
namespace JaldaZo.FenviNex.Sage.Interfaces
{
    public interface IMBWayUC
    {
        #region Properties

        bool _visible { get; set; }

        #endregion Properties

        #region Methods

        void WorkstationVisible(bool visible);

        bool ValidateWorkstations();

        #endregion Methods
    }
}
