/*
 * Edits a single FallaMercaderia record on top of EntityEditForm, which drives the load, save and
 * delete cycle through the overrides here. The TipoFalla list used for lookups is loaded once per
 * window, and saving goes through a ServerFacade-specific method.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;

using DevExpress.Xpf.Grid;
using IPoint.Commons;
using IPoint.Commons.UI.BaseWindows;

namespace BeldeVik.Ediciones.Productos
{
    /// <summary>
    /// Interaction logic for FallaEdit.xaml.
    /// </summary>
    public partial class FallaEdit : EntityEditForm<FallaMercaderia>, INotifyPropertyChanged
    {
        public List<TipoFalla> TipoFallaLookup { get; set; }
       
        public FallaEdit(IIPointApp app)
            : base(app)
        {
            // Filled before InitializeComponent because this auto-property raises no
            // PropertyChanged, so XAML bindings built during initialization would not see a later
            // assignment.
            TipoFallaLookup = Facade.GetAllObject<TipoFalla>(null, true);

            InitializeComponent();
        }

        protected override FallaMercaderia RetrieveSelectedEntity(long id)
        {
            return Facade.GetObjectByID<FallaMercaderia>(id, null, true);
        }
        
        protected override void SaveEntity(WaitCursorHelper wait)
        {
            // The save goes through a method that exists only on ServerFacade, so the generic
            // Facade is cast first.
            var f = Facade as IPoint.Server.BL.ServerFacade;
            f.SaveFallaMercaderia(Actual);
        }

        protected override Button DeleteButton { get { return this.BtnDelete; } }
        protected override List<FrameworkElement> ControlsToFocus { get { return new List<FrameworkElement>() { this.ValidationContainer }; } }

        public override FrameworkElement ContentTitleElement
        {
            get { return this.ContentTitle; }
        }
    }

}
