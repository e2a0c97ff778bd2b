/*
 * A use-case screen that lists every Sucursal in an editable grid and saves them as one batch. The
 * constructor loads all branches through the facade, starts collection tracking on the result, and
 * copies the items into Lineas for binding. Cell edits mark the screen as modified. DoSave then
 * sends the whole list back through ServerFacade.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Grid;
using IPoint.Entities;
using IPoint.Server.BL;
using IPoint.Commons.Utils;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Exceptions;
using IPoint.Common.BL.Utils;

namespace BeldeVik.Ediciones.Sucursales {
    public partial class MensajesFacturacion : CasoUso {
        public ObservableCollection<Sucursal> Lineas { get; set; }

        public MensajesFacturacion(IIPointApp app) : base(app) {
            // DoSave casts Facade to ServerFacade, so any other facade is rejected here, before
            // anything is loaded.
            if (!(this.Facade is ServerFacade)) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
            Lineas = new ObservableCollection<Sucursal>();
            this.InitializeComponent();
            var todos = base.Facade.GetAllObject<Sucursal>();
            // Tracking is started on the loaded list before its items are copied into the bound
            // collection.
            todos.StartCollectionTrackings();
            todos.ForEach(x => Lineas.Add(x));

        }
        /// <summary>
        /// Saves every line, not only the edited ones. The window is closed here only when the save
        /// was not triggered by closing, since in that case it is already closing.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait) {
            (this.Facade as ServerFacade).SaveSucursalList(Lineas.ToList());
            if (!closing) Close(wait);
            return true;
        }

        public override FrameworkElement ContentTitleElement { get { return this.ContentTitle; } }


        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e) {
            try {
                // Marks the screen as modified, so the base CasoUso knows there are changes to
                // save.
                GridControlHelper.SetModified(this.GrdData, e, this);
            } catch (Exception exception) {
                ExceptionHandler.HandleException(exception, this);
            }
        }



    }
}
