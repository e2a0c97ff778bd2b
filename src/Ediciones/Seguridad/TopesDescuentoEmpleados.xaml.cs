/*
 * Lists every employee that has a User in a grid so the per-user discount caps for an invoice line
 * and an invoice total can be edited, then saves them all in one batch. The constructor loads
 * employees with their User, drops those without one, starts nullable tracking on each User, and
 * wraps each employee in a Linea. Editing any cell marks the grid modified, and both cap columns
 * are validated to the range 0 to 100.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Server.BL;
using IPoint.Entities;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System.Collections.ObjectModel;
using IPoint.Commons.Properties;
using System.Linq;

namespace BeldeVik.Ediciones.Seguridad
{
    /// <summary>
    /// Interaction logic for TopesDescuentoEmpleados.xaml
    /// </summary>
    public partial class TopesDescuentoEmpleados : CasoUso
    {

        /// <summary>
        /// Holds the employee by reference, so grid edits land on the entity, plus both caps as
        /// they were when the row was built.
        /// </summary>
        public class Linea {
            public Empleado Empleado
            {get; set;}

            public decimal? TopeDescuentoLineaFacturaOriginal
            {get; set;}

            public decimal? TopeDescuentoTotalFacturaOriginal
            {get; set;}

            public Linea(Empleado e) {
                Empleado= e;
                TopeDescuentoLineaFacturaOriginal = e.User.TopeDescuentoLineaFacturaDecimal;
                TopeDescuentoTotalFacturaOriginal = e.User.TopeDescuentoTotalFacturaDecimal;
            }
        }

        public ObservableCollection<Linea> Lineas
        {
            get; set;
        }

        public TopesDescuentoEmpleados(IIPointApp app)
            : base(app)
        {
            // DoSave casts Facade to ServerFacade, so any other facade is rejected here rather
            // than failing at save time.
            if (!(this.Facade is ServerFacade))
                throw new IPoint.Commons.Exceptions.ErrorDeProgramacionException("Facade debe ser ServerFacade");

            this.Lineas = new ObservableCollection<Linea>();

            InitializeComponent();

            // Employees with a null User are filtered out because both StartNulleableTracking and
            // the Linea constructor dereference e.User.
            var tmpLista = this.Facade.GetAllObject<Empleado>(null, true, 
                    x => x.User //me fallaba si venia null el user siguiente
                    ).Where(x => x.User != null).ToList(); 

            foreach (var item in tmpLista)
            {
                item.User.StartNulleableTracking();

                this.Lineas.Add(new Linea(item));
            }
        }

       /// <summary>
       /// Every loaded employee is sent, changed or not; when the save is not already part of
       /// closing, the window closes itself, and the method always reports success.
       /// </summary>
       protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            (this.Facade as ServerFacade).SaveEmpleadoList(this.Lineas.Select(x=>x.Empleado).ToList());

            if (!closing)
                Close(wait);

            return true;
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return this.ContentTitle; }
        }

        private void TableView_CellValueChanged(object sender, CellValueEventArgs e)
        {
            try
            {
                // Any cell change, in any column, flags the whole grid as modified.
                SetModified(this.GrdData);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TopeLineaFactura_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                // Accepts values from 0 to 100, so for example 150 is rejected for this column.
                UIHelper.ValidateFloat(e, e.Value, EntitiesFields.Property_TopeDescuentoLineaFactura,  0m, 100m, false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TopeTotalFactura_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                UIHelper.ValidateFloat(e, e.Value, EntitiesFields.Property_TopeDescuentoTotalFactura, 0m, 100m, false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
