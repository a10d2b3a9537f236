/*
 * One tender button inside a profile, carrying its numeric ID and type, its display name, an icon
 * key and an active flag.
 */
namespace JaldaZo.FenviNex.Sage.Models.TenderWindow
{
    public class TenderWindowTenderItem
    {
        private int _tenderID;
        private int _tenderType;
        private string _name;
        private string _iconKey;
        /// <summary>
        /// Defaults to false, so an item added without setting Active is inactive, while a new
        /// profile defaults to active.
        /// </summary>
        private bool _active;


        public TenderWindowTenderItem()
        {
        }

        public int TenderID
        {
            get { return _tenderID; }
            set { _tenderID = value; }
        }

        public int TenderType
        {
            get { return _tenderType; }
            set { _tenderType = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string IconKey
        {
            get { return _iconKey; }
            set { _iconKey = value; }
        }

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }
    }
}
