/*
 * Declares an empty color class whose constructor does nothing at all.
 */
using System.Windows.Forms;

namespace MG400.NET4Control
{
    #region Color
    public class ELVAVELColor
    {
        public ELVAVELColor()
        {
        }
    }
    #endregion
}
