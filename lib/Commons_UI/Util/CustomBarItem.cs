using DevExpress.Xpf.Bars;

namespace IPoint.Commons.UI.Util
{
    /// <summary>A row action a selection window adds to its grid's row menu.</summary>
    public partial class CustomBarItem
    {
        public BarItem Item { get; set; }
    }
}
