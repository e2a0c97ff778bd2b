using DevExpress.Xpf.Grid;

namespace IPoint.Commons.UI.Controls
{
    public partial class LookUpEditExtended
    {
        /// <summary>The columns the popup list shows (field and header of each).</summary>
        public LookUpColumnCollection Columns { get; set; } = new LookUpColumnCollection();
    }
}
