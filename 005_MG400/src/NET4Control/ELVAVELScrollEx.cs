/*
 * Declares an empty ELVAVELScrollEx class with a nested DkScrollBarEx; neither holds state nor
 * does any work.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
namespace MG400.NET4Control
{
    #region ELVAVELScrollEx
    public class ELVAVELScrollEx
    {
        public ELVAVELScrollEx()
        {
        }
        public class DkScrollBarEx
        {
            public DkScrollBarEx()
            {
            }
        }
    }
    #endregion
}
