using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// The key-function combo box: the house combo box under the name the setting screens use.
    /// </summary>
    public class ELVAVELComboxEx : MyComboBox
    {
    }

    /// <summary>
    /// The transparent label under the name the setting screens use.
    /// </summary>
    public class ELVAVELLabelEx : LabelEx
    {
    }

    /// <summary>
    /// The key menu of the setting screens.
    /// </summary>
    public class ContextMenuStripEx : ContextMenuStrip
    {
    }
}
