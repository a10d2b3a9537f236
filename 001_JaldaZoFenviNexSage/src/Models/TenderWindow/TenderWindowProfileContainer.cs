/*
 * Top-level holder that pairs the list of tender window profiles with the list of per-workstation
 * assignments that refer to them by profile name.
 */
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Models.TenderWindow
{
    public class TenderWindowProfileContainer
    {
        public TenderWindowProfileContainer() { }

        /// <summary>
        /// Both lists start empty rather than null, so a freshly constructed container can be
        /// iterated at once.
        /// </summary>
        private List<TenderWindowProfile> _profiles = new List<TenderWindowProfile>();


        /// <summary>All defined tender window profiles.</summary>
        public List<TenderWindowProfile> Profiles
        {
            get { return _profiles; }
            set { _profiles = value; }
        }

        private List<TenderWindowWorkstationAssignment> _workstations = new List<TenderWindowWorkstationAssignment>();


        /// <summary>Workstation-to-profile assignments.</summary>
        public List<TenderWindowWorkstationAssignment> Workstations
        {
            get { return _workstations; }
            set { _workstations = value; }
        }
    }
}
