/*
 * Maintains payment terms and the companies each term applies to, overriding the loader, save,
 * initialization and selection hooks of MtoBasico. Controls declared in XAML are captured into
 * fields by their Init, Initialized and Loaded handlers, so those fields stay null until the view
 * raises those events. ActualChanged copies the current term's company links into the ListBoxEdit
 * selection and its EsMensualidades flag into GenerarMensualidades. SaveEntity works the other
 * way, turning the selection into added and removed links before saving. The checkbox handlers
 * show or hide the invoice due-days fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Common.BL;
using IPoint.Commons.UI.Interfaces;
using IPoint.Entities;
using IPoint.Server.BL;
using System.ComponentModel;
using IPoint.Commons.Utils;
using DevExpress.Xpf.Editors;
using System.Windows;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Interaction logic for MtoTerminosPago.xaml
    /// </summary>
    public partial class MtoTerminosPago : MtoBasico<TerminoPago>, INotifyPropertyChanged
    {
        #region Variables

        /// <summary>
        /// Source of the EmpresaLookup resource in MtoControl; it is refilled by Initialize and by
        /// ReloadData.
        /// </summary>
        List<Empresa> _AllEmpresas;

        ListBoxEdit ListEmpresas;
        ComboBoxEdit TipoTerminoPago;
        TextBlock TxtDiasVencimientofactura;
        SpinEdit SpEdtDiasVencimientofactura;
        #endregion

        #region Properties

        public ServerFacade Facade
        {
            get
            {
                // Uses an as-cast, so it yields null rather than throwing if the base facade is of
                // another type.
                return base.Facade as ServerFacade;
            }
        }

        public List<string> TiposTerminoPago { get; set; }

        public bool GenerarMensualidades
        {
            get;
            set;
        }
        #endregion

        #region Constructor

        public MtoTerminosPago(IIPointApp app) : base(app)
        {
        }

        #endregion

        #region NewItemList

        protected override List<TerminoPago> NewItemList()
        {
            return Facade.GetAllObject<TerminoPago>(_QueryHelper, true, x => x.Empresas.FirstOrDefault().Empresa);
        }
        #endregion

        #region SaveEntity

        protected override void SaveEntity(TerminoPago e, WaitCursorHelper wait)
        {
            // Diffs the listbox selection against the term's current links. For example, selected
            // {A, B} with links {B, C} gives ToAdd {A} and ToDelete {C}.
            List<Empresa> Selecteds = (from Empresa x in ListEmpresas.SelectedItems select x).ToList();

            List<Empresa> ToAdd = Selecteds.Except(Actual.Empresas.Select(x => x.Empresa)).ToList();

            List<Empresa> ToDelete = Actual.Empresas.Select(x => x.Empresa).Except(Selecteds).ToList();

            foreach (Empresa item in ToAdd)
            {
                // New links carry only the company ID.
                Actual.Empresas.Add(new TerminoPagoEmpresa() { IDEmpresa = item.ID});
            }

            foreach (Empresa item in ToDelete)
            {
                // A company with no matching link is skipped rather than treated as an error.
                TerminoPagoEmpresa selected = Actual.Empresas.Where(x => x.IDEmpresa == item.IDEmpresa).FirstOrDefault();

                if (selected == null)
                {
                    continue;
                }

                else
                    Actual.Empresas.RemoveWithDelete(selected);
            }

            // EsMensualidades on the entity follows the monthly option.
            if(GenerarMensualidades)
            {
                Actual.EsMensualidades = true;
            }
            else
            {
                Actual.EsMensualidades = false;
            }

            Facade.SaveTerminoPago(e);
        }
        #endregion

        #region Initialize

        protected override InitParams Initialize()
        {
            // Companies are sorted by Nombre for display.
            _AllEmpresas =((CommonFacade)Facade).GetAllEmptyObject<Empresa>(_QueryHelper, true).OrderBy(x => x.Nombre).ToList();

            // Must be set before InitializeComponent, since ComboBoxEdit_Initialized assigns it to
            // the combo while the view is being built.
            TiposTerminoPago = new List<string>() { "MORA", "FACTURACION", "COMPRA" };
            
            // MtoControl and its resources exist only after InitializeComponent, so the lookup
            // source is attached right after this call.
            InitializeComponent();

            (MtoControl.Resources["EmpresaLookup"] as CollectionViewSource).Source = _AllEmpresas;
            
            return new InitParams()
            {
                ControlBasico = MtoControl,
            };
        }
        #endregion

        #region ReloadData
        public override void ReloadData()
        {
            // Re-reads the companies and rebinds the lookup; unlike Initialize, this list is not
            // sorted by Nombre.
            _AllEmpresas = ((CommonFacade)Facade).GetAllEmptyObject<Empresa>(_QueryHelper, true);
            (MtoControl.Resources["EmpresaLookup"] as CollectionViewSource).Source = _AllEmpresas;
        }
        #endregion

        #region ActualChanged
        public override void ActualChanged()
        {
            base.ActualChanged();

            // A new term starts with every company selected.
            if (Actual.IsNewEntity())
            {
                ListEmpresas.SelectAll();
            }
            else
            {
                // Clears the selection one item at a time before the stored links are applied.
                while (ListEmpresas.SelectedItems.Count > 0)
                {
                    ListEmpresas.SelectedItems.Remove(ListEmpresas.SelectedItems[0]);
                }

                // Detaching and reattaching the same ItemsSource makes the list rebuild its items
                // before the selection is restored.
                object items = ListEmpresas.ItemsSource;

                ListEmpresas.ItemsSource = null;

                ListEmpresas.ItemsSource = items;

                if (Actual != null)
                {
                    // Syncs the monthly option from the entity and notifies by name, since the
                    // auto-property raises nothing itself.
                    GenerarMensualidades = Actual.EsMensualidades;
                    RaisePropertyChanged("GenerarMensualidades");

                    foreach (TerminoPagoEmpresa item in Actual.Empresas)
                    {
                        ListEmpresas.SelectedItems.Add(item.Empresa);
                    }
                }
            }
        }
        #endregion

        #region RowSelected
        public override void RowSelected()
        {
            // With no current row there is nothing to track. Otherwise tracking starts on the
            // company links that SaveEntity later adds to and removes from.
            if (Actual == null)
                return;

            Actual.Empresas.StartCollectionTrackings();
        }
        #endregion

        #region Event Handlers
        private void ListEmpresas_Init(object sender, EventArgs e)
        {
            // Keeps the XAML ListBoxEdit for SaveEntity and ActualChanged; it is null if the
            // sender is another type.
            ListEmpresas = (sender as ListBoxEdit);
        }


        private void CheckEdit_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checked can fire before TextBlock_Loaded stores the reference, so hiding waits
                // until that field is set.
                if (TxtDiasVencimientofactura != null)
                {
                    TxtDiasVencimientofactura.Visibility = Visibility.Hidden;
                    SpEdtDiasVencimientofactura.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void CheckEdit_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                TxtDiasVencimientofactura.Visibility = Visibility.Visible;
                SpEdtDiasVencimientofactura.Visibility = Visibility.Visible;
                // Unchecking shows the due-days fields again and resets the days to 1. A null
                // field or Actual ends in the exception handler.
                Actual.DiasVencimientoFactura = 1;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                // The cast throws if the sender is not a TextBlock; the handler then reports it.
                TxtDiasVencimientofactura = (TextBlock)sender;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
  
        }

        private void SpinEdit_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SpEdtDiasVencimientofactura = (SpinEdit)sender;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ComboBoxEdit_Initialized(object sender, System.EventArgs e)
        {
            // Stores the combo and fills it with the three fixed type codes.
            TipoTerminoPago = (sender as ComboBoxEdit);
            TipoTerminoPago.ItemsSource = TiposTerminoPago;

        }
        #endregion
    }
}
