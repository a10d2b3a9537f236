/*
 * Mutable row model with an integer id, a DateTime and a merchant ticket string, each stored and
 * returned unchanged.
 */
namespace JaldaZo.FenviNex.Sage.Models
{
    /// <summary>
    /// Related with the Database Table
    /// </summary>
    public class UX_SD_Cashless_Period_Tickets
    {
        #region PRIVATE MEMBERS

        private int _id;
        private System.DateTime _dtAlt;
        private string _merchantTicket;

        #endregion

        #region PUBLIC PROPERTIES

        public int Id
        {
            get => _id;
            set => _id = value;
        }

        /// <summary>
        /// Holds DateTime.MinValue until set, since DateTime is a value type and cannot be null.
        /// </summary>
        public System.DateTime DtAlt
        {
            get => _dtAlt;
            set => _dtAlt = value;
        }

        public string MerchantTicket
        {
            get => _merchantTicket;
            set => _merchantTicket = value;
        }

        #endregion
    }
}
