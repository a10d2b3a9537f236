/*
 * Holds the profile configuration: a debug flag, a timer timeout and the provider settings list.
 * The list's elements are typed as IProviderSettings, the interface that ProviderSettingsConverter
 * turns into concrete models.
 */
#region USING DIRECTIVES

using System.Collections.Generic;
using JaldaZo.FenviNex.Sage.Interfaces;

#endregion

namespace JaldaZo.FenviNex.Sage.Models
{ 
    /// <summary>
    /// Data model for Profiles Configuration.
    /// </summary>
    public class ProfileContainer
    {
        #region PRIVATE MEMBERS

        private bool _debug;
        // In Seconds
        private int _timerTimeoutSeconds = 90;
        private List<IProviderSettings> _profilesList = new List<IProviderSettings>();

        #endregion

        #region PUBLIC PROPERTIES

        public bool Debug
        {
            get => _debug;
            set => _debug = value;
        }

        /// <summary>
        /// Returns 90 until a configured value replaces it; the setter accepts any int.
        /// </summary>
        public int TimerTimeoutSeconds
        {
            get => _timerTimeoutSeconds;
            set => _timerTimeoutSeconds = value;
        }

        public List<IProviderSettings> Profiles
        {
            get => _profilesList;
            set => _profilesList = value;
        }

        #endregion
    }
}
