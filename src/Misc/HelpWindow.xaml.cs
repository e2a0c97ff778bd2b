using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Lógica de interacción para HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow : CasoUso
    {
        /// <summary>
        /// Passes the running application to the CasoUso base, which this window derives from.
        /// </summary>
        public HelpWindow(IIPointApp app) : base(app)
        {
            // Loads the layout from HelpWindow.xaml; must run before any named element is used.
            InitializeComponent();
        }
    }
}
