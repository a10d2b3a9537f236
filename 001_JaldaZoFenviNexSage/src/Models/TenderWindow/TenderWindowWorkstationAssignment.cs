/*
 * Links one workstation ID to a profile by the profile's name string.
 */
namespace JaldaZo.FenviNex.Sage.Models.TenderWindow
{
    public class TenderWindowWorkstationAssignment
    {
        private string _workstationID;
        private string _profileName;


        public TenderWindowWorkstationAssignment()
        {
        }

        public string WorkstationID
        {
            get { return _workstationID; }
            set { _workstationID = value; }
        }

        /// <summary>
        /// Name of the profile to use on this workstation.
        /// </summary>
        public string ProfileName
        {
            // Plain string matched against TenderWindowProfile.ProfileName; the field starts as
            // null.
            get { return _profileName; }
            set { _profileName = value; }
        }
    }
}
