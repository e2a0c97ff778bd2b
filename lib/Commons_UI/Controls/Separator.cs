using System.Windows.Controls;

namespace IPoint.Commons.UI.Controls
{
    /// <summary>A thin line between the parts of a screen.</summary>
    public class Separator : System.Windows.Controls.Separator
    {
    }
}
