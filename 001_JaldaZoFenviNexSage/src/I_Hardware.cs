/*
 * Read-only identity contract for a device: ID, type, brand, model and logo bitmap.
 */
using System.ComponentModel;
using System.Drawing;

namespace JaldaZo.FenviNex.Sage
{
    public interface IHardware
    {
        #region Propriedades

        string HardwareID { get;}
        string HardwareType { get;}
        string HardwareBrand { get;}
        string HardwareModel { get;}
        Bitmap HardwareLogo { get;}
        #endregion
    }

    public enum MBWayProvider
    {
        /// <summary>
        /// Notset is 0, the default, and has an empty description; Easypay and Ifthenpay are 1 and
        /// 2.
        /// </summary>
        [Description("")]
        Notset = 0,
        [Description("Easypay")]
        Easypay = 1,
        [Description("Ifthenpay")]
        Ifthenpay = 2
    }
}
