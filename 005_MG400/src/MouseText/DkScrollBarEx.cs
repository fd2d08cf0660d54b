using System.Windows.Forms;

namespace MouseText
{
    /// <summary>
    /// Shares its simple name with ELVAVELScrollEx.DkScrollBarEx; namespaces keep them apart.
    /// </summary>
    public class DkScrollBarEx
    {
        public DkScrollBarEx()
        {
        }
    }
}
