// Stand-in for the MetroFramework grid (MetroFramework.Controls.MetroGrid), which no package
// registry here serves: a plain DataGridView.
using System.Windows.Forms;

namespace MetroFramework.Controls
{
    public class MetroGrid : DataGridView
    {
    }
}
