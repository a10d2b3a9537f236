/*
 * One named tender window setup: whether it is active, whether notes mode is on, the keyboard mode
 * it starts with, and the tender buttons it shows.
 */
using JaldaZo.FenviNex.Sage.Enums;
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Models.TenderWindow
{
    public class TenderWindowProfile
    {
        private string _profileName;
        /// <summary>
        /// New profiles start active, unlike tender items, which start inactive.
        /// </summary>
        private bool _active = true;
        private bool _useNotesMode = false;
        /// <summary>
        /// Left at the enum's zero value unless set.
        /// </summary>
        private Enums.Enums.DefaultKeyboardMode _defaultKeyboard;
        /// <summary>
        /// Starts as an empty list, so a new profile has no tenders; the setter can replace it with
        /// null.
        /// </summary>
        private List<TenderWindowTenderItem> _tenders = new List<TenderWindowTenderItem>();


        public TenderWindowProfile()
        {
        }

        public string ProfileName
        {
            get { return _profileName; }
            set { _profileName = value; }
        }

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public bool UseNotesMode
        {
            get { return _useNotesMode; }
            set { _useNotesMode = value; }
        }

        public Enums.Enums.DefaultKeyboardMode DefaultKeyboard
        {
            get { return _defaultKeyboard; }
            set { _defaultKeyboard = value; }
        }

        public List<TenderWindowTenderItem> Tenders
        {
            get { return _tenders; }
            set { _tenders = value; }
        }
    }

}
