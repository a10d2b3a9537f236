/*
 * Editor contract: it loads from a string, validates, and saves as an object.
 */
namespace JaldaZo.FenviNex.Sage.Interfaces
{
    public interface IProviderSettingsUserControl
    {
        void LoadSettings(string settings);

        bool ValidateSettings();

        object SaveSettings();
    }
}
