/*
 * Edits one employee record (Empleado) and its linked user, addresses, areas, wholesale-seller
 * zone and per-unit monthly purchase limits, on top of the generic EntityEditForm workflow. The
 * constructor insists on a ServerFacade and loads the lookups. NewItem seeds a fresh employee with
 * defaults, while OnActualSetted and RaiseActualChanged load an existing one into the password
 * boxes, the seller flag and the panel visibility. On save, DoSave checks and hashes the password
 * before calling the base save. SaveEntity then syncs the seller record, stores the employee with
 * the chosen branch, and stores the limit lines only if the grid was edited. Shared flags
 * (isCreation, PasswordUpdated, UpdateLimitesUg, EsVendedorMayorista) carry state from the UI
 * handlers to these save steps.
 */
using DevExpress.Xpf.Editors;
using DevExpress.XtraEditors.DXErrorProvider;
using IPoint.Common.BL;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Properties;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Clientes;
using IPoint.Commons.UI.Configuracion;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Popups;
using IPoint.Commons.UI.ValidationRules;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace BeldeVik.Ediciones.Seguridad
{
    /// <summary>
    /// Lógica de interacción para EmpleadoEdit.xaml
    /// </summary>
    public partial class EmpleadoEdit : EntityEditForm<Empleado>, INotifyPropertyChanged
    {
        /// <summary>
        /// Lookup lists filled once in the constructor and never reloaded while the form is open.
        /// </summary>
        public List<CategoriaClienteRetail> CategoriaClienteRetailLookup { get; set; }
        /// <summary>
        /// One line per management unit with its monthly unit limit. NewItem fills it for new
        /// employees and OnActualSetted refills it from the server for existing ones; SaveEntity
        /// writes it only when UpdateLimitesUg is set.
        /// </summary>
        public ObservableCollection<EmpleadoLimitesUG> LineasLimiteUG { get; set; }
        /// <summary>
        /// Set by any cell edit in the limits grid, and read by SaveEntity to decide whether the
        /// limit lines are sent to the server.
        /// </summary>
        private bool UpdateLimitesUg { get; set; }
        public List<Zona> ZonaLookup { get; set; }

        public List<Sucursal> Sucursales { get; set; }

        /// <summary>
        /// Branch whose entity ID SaveEntity passes to SaveEmpleado; its panel is visible only
        /// while the employee is new.
        /// </summary>
        public Sucursal SucursalD { get; set; }

        /// <summary>
        /// True while the edited employee is unsaved. It gates the limit handlers so that the
        /// remaining amounts follow the limits only for new employees.
        /// </summary>
        private bool isCreation = false;

        public EmpleadoEdit(IIPointApp app)
            : base(app)
        {
            // Several methods cast Facade to ServerFacade, so a wrong facade fails here at
            // construction instead of midway through a save.
            if (!(Facade is ServerFacade))
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            // Created once; NewItem and OnActualSetted add to or clear this same instance rather
            // than replacing it.
            LineasLimiteUG = new ObservableCollection<EmpleadoLimitesUG>();
            CategoriaClienteRetailLookup = Facade.GetAllObject<CategoriaClienteRetail>(_QueryHelper);
            ZonaLookup = Facade.GetAllObject<Zona>(_QueryHelper);
            Sucursales = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper);

            // The CollectionViewSource resources exist only after InitializeComponent has run, so
            // their sources are assigned after it.
            InitializeComponent();
            (Resources["tipoDocumentoLookup"] as CollectionViewSource).Source = Facade.GetAllObject<TipoDocumentoIdentidad>(_QueryHelper);
            (Resources["tipoEmpleadoLookup"] as CollectionViewSource).Source = Facade.GetAllObject<TipoEmpleado>(_QueryHelper);
            // Gives an already set employee a User if it lacks one. UpdateZona hides the zone
            // controls, since the seller flag starts false.
            UpdateUser();
            UpdateZona();
        }

        protected override Empleado NewItem(WaitCursorHelper wait)
        {
            isCreation = true;
            var prop = new Empleado();
            if (App.SessionManager.Empresa != null)
                prop.Empresa = Facade.GetObjectByID<Empresa>(App.SessionManager.Empresa.ID, _QueryHelper);
            prop.FechaInicioTrabajo = DateTime.Today;
            // The next number is one past the highest stored, so a last number of 1041 gives 1042.
            long numero = Facade.GetLastNumberEmp();
            prop.NumeroEmpleado = ++numero;
            // Default monthly limits come from company parameters; a missing parameter gives 0.
            ParametroInst limiteMesMonto = Facade.GetValorParametro(App.SessionManager.Empresa, ParametrosCodes.LIMITE_COMPRA_EMPLEADOS_IMPORTE);
            ParametroInst limiteMesUnidades = Facade.GetValorParametro(App.SessionManager.Empresa, ParametrosCodes.LIMITE_COMPRA_EMPLEADOS_UNIDADES);
            prop.LimiteMesMonto = limiteMesMonto != null ? limiteMesMonto.GetInt() : 0;
            prop.LimiteMesUnidades = limiteMesUnidades != null ? limiteMesUnidades.GetInt() : 0;
            // Seeds one zero-limit line for each level-1 management unit, so a new employee starts
            // with a full set of lines to fill in.
            List<UnidadGestion> lina = PrincipalBase.SKUFilterUnidadesGestionAll.Where(x => x.Nivel == 1).ToList();
            foreach (UnidadGestion ug in lina)
            {
                EmpleadoLimitesUG lug = new EmpleadoLimitesUG()
                {
                    IDUnidadGestion = ug.IDUnidadGestion,
                    UnidadGestion = ug,
                    LimiteMesUnidades = 0,
                    UnidadesRestantesMes = 0
                };
                LineasLimiteUG.Add(lug);
            }
            return prop;
        }

        protected override Empleado RetrieveSelectedEntity(long id)
        {
            // Loads the employee with the related data the form shows: user photo, seller record,
            // addresses, the first loyalty entry's card, areas and the user's minutiae.
            return Facade.GetObjectByID<Empleado>(id, _QueryHelper, true, x => x.User.Foto, x => x.Vendedor, x => x.Direcciones, x => x.Fidelizaciones[0].TarjetaFidelizacion, x => x.Areas, x => x.User.Minutiaes);
        }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            // A mismatch shows an error and returns false before anything is stored.
            if (TxtPassword.Password != TxtPasswordVerify.Password)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Labels.EmpleadoEdit_PasswordVerifyError, wait);
                return false;
            }
            // The boxes are loaded with the stored hash, so hashing happens only after an edit;
            // otherwise the hash would be hashed again. The text is uppercased first, so "abc1"
            // and "ABC1" give the same hash.
            if (PasswordUpdated)
                Actual.User.Password = TxtPassword.Password.ToUpper().EncryptMD5(true);
            // Captured before base.DoSave so the role prompt below still runs for an employee that
            // this save has just created.
            bool newEntity = Actual.IsNewEntity();
            if (!base.DoSave(closing, wait))
                return false;
            if (newEntity)
            {
                // Offers the roles sorted by name. Cancelling leaves the new user with no
                // permission. Choosing a role grants it scoped to the session's company.
                List<Rol> roles = Facade.GetAllObject<Rol>(_QueryHelper, true, x => x.PermisosSeguridad).OrderBy(x => x.Nombre).ToList();
                MessageInputPopup popup = new MessageInputPopup(Labels.EmpleadoEdit_AsignarPermisosEmpleado, null, true, true);
                popup.SetCancelButtonText(Labels.EmpleadoEdit_NoAsignarPermisos);
                string campoPermiso = EntitiesFields.Entity_PermisoSeguridad;
                popup.AddComboField(campoPermiso, null, true, roles, "Nombre");
                if (popup.ShowWindowDialog(wait).Value)
                {
                    Rol rol = (Rol)popup.GetFieldValue(campoPermiso);
                    PermisoSeguridad permiso = new PermisoSeguridad()
                    {
                        IDUsuario = Actual.User.ID,
                        IDRol = rol.ID,
                        IDEntidad = App.SessionManager.Empresa.ID,
                        Entidad = Entidad.Empresa
                    };
                    (Facade as ServerFacade).SavePermisosSeguridad(null, new List<PermisoSeguridad> { permiso });
                }
            }
            // The employee is already saved at this point, so declining the role prompt still
            // counts as a successful save.
            return true;
        }

        protected override void OnActualSetted(WaitCursorHelper wait)
        {
            // Recomputed on every load, so switching from a new employee to a stored one turns the
            // limit-following off.
            isCreation = Actual.IsNewEntity();
            base.OnActualSetted(wait);
            if (!Actual.IsNewEntity())
            {
                // Replaces the lines with fresh copies that carry the unit, the limit and the
                // remaining units, but not IDUnidadGestion.
                LineasLimiteUG.Clear();
                List<EmpleadoLimitesUG> limitesUg = (Facade as ServerFacade).GetLimitesUGEmpleado(Actual.GetEntityID());
                foreach (EmpleadoLimitesUG linea in limitesUg)
                {
                    EmpleadoLimitesUG lug = new EmpleadoLimitesUG()
                    {
                        UnidadGestion = linea.UnidadGestion,
                        UnidadesRestantesMes = linea.UnidadesRestantesMes,
                        LimiteMesUnidades = linea.LimiteMesUnidades,
                    };
                    LineasLimiteUG.Add(lug);
                }
            }
        }

        string _docMask = "";
        /// <summary>
        /// Input mask of the selected identity document type; the setter raises change notification
        /// so bound editors pick it up.
        /// </summary>
        public string DocMask
        {
            get => _docMask;
            set
            {
                _docMask = value;
                RaisePropertyChanged(this, x => x.DocMask);

            }
        }


        protected override void RaiseActualChanged(WaitCursorHelper wait)
        {
            if (Actual == null)
            {
                // A null entity is reported as a warning whose message points to an employee of
                // another company.
                throw new BusinessException("Error al cargar datos del Usuario, verifique que el Empleado no pertenezca a otra empresa", ExceptionType.Warning);
            }
            Actual.User.StartNulleableTracking();
            Actual.Vendedor.StartNulleableTracking();
            if (Actual.User != null)
            {
                // The password change handler clears the verify box and sets PasswordUpdated. For
                // that reason the verify box is filled after the main box and the flag is reset
                // last, so a plain load does not count as an edit.
                TxtPassword.Password = Actual.User.Password;
                TxtPasswordVerify.Password = Actual.User.Password;
                PasswordUpdated = false;
            }
            UpdateUser();
            // The seller flag is derived from whether a seller record exists, and the zone is
            // copied only when one does.
            EsVendedorMayorista = Actual.Vendedor != null;
            RaisePropertyChanged(this, x => x.EsVendedorMayorista);
            if (EsVendedorMayorista)
            {
                VendedorMayoristaZona = Actual.Vendedor.Zona;
                RaisePropertyChanged(this, x => x.VendedorMayoristaZona);
            }
            // Loyalty link and last-post panel appear only for stored employees; the branch panel
            // appears only for new ones.
            LnkFidelizacionClientes.Visibility = Actual.IsNewEntity() ? Visibility.Collapsed : Visibility.Visible;
            stkPanSucursal.Visibility = Actual.IsNewEntity() ? Visibility.Visible : Visibility.Collapsed;
            stkPanUltimoPuesto.Visibility = Actual.IsNewEntity() ? Visibility.Collapsed : Visibility.Visible;

            // The barcode box is a password editor filled by hand here. Edits flow back through
            // CodigoBarra_EditValueChanged.
            CodBarrasPswEdit.Text = Actual.User.CodigoBarras;
            base.RaiseActualChanged(wait);
        }

        public override FrameworkElement ContentTitleElement => ContentTitle;

        protected override void SaveEntity(WaitCursorHelper wait)
        {

            // Checked creates the seller record or updates its zone when it differs. Unchecked
            // marks an existing record for deletion rather than dropping it.
            if (EsVendedorMayorista)
            {
                if (Actual.Vendedor == null)
                    Actual.Vendedor = new VendedorMayorista
                    {
                        Zona = VendedorMayoristaZona
                    };
                else
                {
                    if (!Actual.Vendedor.Zona.Equals(VendedorMayoristaZona))
                        Actual.Vendedor.Zona = VendedorMayoristaZona;
                }
            }
            else
            {
                if (Actual.Vendedor != null)
                    Actual.Vendedor.MarkAsDeleted();
            }

            (Facade as ServerFacade).SaveEmpleado(Actual, SucursalD.GetEntityID());

            // Runs after SaveEmpleado, so the entity ID read here belongs to the stored employee.
            // All lines are sent together, not just the edited ones.
            if(UpdateLimitesUg)
            {
                (Facade as ServerFacade).SaveLimitesUGEmpleado(Actual.GetEntityID(), LineasLimiteUG.ToList());
            }
        }

        protected override Button DeleteButton => BtnDelete;

        protected override List<FrameworkElement> ControlsToFocus => new List<FrameworkElement> { GrdMain };

        public string PasswordVerify { get; set; }
        public bool PasswordUpdated { get; set; }


        private void TxtPassword_PasswordChanged(object sender, EditValueChangedEventArgs e)
        {
            try
            {
                // Any edit clears the verify box, so the new password must be typed twice.
                TxtPasswordVerify.Password = "";
                PasswordUpdated = true;
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void ValidateUser(string field, ValidationEventArgs e)
        {
            try
            {
                // Delegates the length check for the given field to StringRangeValidationRule; a
                // failure becomes a critical error on the editor.
                StringRangeValidationRule rule = new StringRangeValidationRule { FieldName = field };
                ValidationResult result = rule.Validate(e.Value, e.Culture);
                if (result.IsValid == false) e.SetError(result.ErrorContent, ErrorType.Critical);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void TxtUserId_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
                ValidateUser(EntitiesFields.Property_Usuario, e);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void TxtPassword_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
                // Blank is accepted, but non-blank text shorter than four characters is rejected:
                // "abc" fails and "abcd" passes.
                if (!e.Value.ToStringOrEmpty().IsNullOrWhiteSpace() && e.Value.ToString().Length < 4) e.SetError(IPoint.Commons.UI.Properties.Labels.Password_Menos4Digitos, ErrorType.Critical);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void TxtCodigoBarras_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
                if (!e.Value.ToStringOrEmpty().IsNullOrWhiteSpace() && e.Value.ToString().Length < 4) e.SetError(Labels.EmpleadoEdit_CodigoBarras_Menos4Digitos, ErrorType.Critical);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void TxtCodigoBarras_PreviewKeydown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter is marked handled, so it goes no further than this box.
                if (e.Key == Key.Enter) e.Handled = true;
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void CodigoBarra_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {

            try
            {
                PasswordBoxEdit ed = sender as PasswordBoxEdit;
                // Copies the editor text straight into the user's barcode.
                Actual.User.CodigoBarras = ed.Text;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        private void BtnSelectImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Opens the picker for employee images. On acceptance, the chosen image is
                    // loaded by ID, set as the photo and the image control is marked modified.
                    MtoImagenes mtoImagenes = new MtoImagenes(App, true, CategoriaImagen.Empleado, _QueryHelper, 0);
                    if (mtoImagenes.ShowPopup(ContainerWindow, wait))
                    {
                        var img = Facade.GetEmptyObjectByID<Imagen>(mtoImagenes.SelectedItem.ID, _QueryHelper);
                        Actual.User.Foto = img;
                        SetModified(ImgImagen);
                    }
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void EditImagen_Click(object sender, RoutedEventArgs e)
        {
            // Editing reuses the selection flow.
            BtnSelectImage_Click(sender, e);
        }

        private void RemoveImagen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // With no photo there is nothing to remove and nothing is marked modified.
                    if (Actual.User.Foto == null)
                        return;
                    Actual.User.Foto = null;
                    // Raised on Actual so that bindings to the photo refresh.
                    RaisePropertyChanged(this, x => x.Actual);
                    SetModified(ImgImagen);
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void BtnAddDir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // A null address opens the popup for a new entry. If nothing is selected
                    // afterwards, the last address is selected.
                    DireccionPopup dirPopup = new DireccionPopup(ContainerWindow, null);
                    if (dirPopup.ShowWindowDialog(wait) == true)
                    {
                        Actual.Direcciones.Add(dirPopup.Direccion);
                        SetModified(LstDirecciones);
                        if (LstDirecciones.SelectedItem == null && Actual.Direcciones.Count > 0)
                            LstDirecciones.SelectedItem = Actual.Direcciones.Last();
                    }
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void BtnChangeDir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    Direccion dir = LstDirecciones.SelectedItem as Direccion;
                    if (dir == null)
                        return;
                    DireccionPopup dirPopup = new DireccionPopup(ContainerWindow, dir);
                    if (dirPopup.ShowWindowDialog(wait) == true)
                    {
                        // Marks the list modified only when MergeDireccion reports a change.
                        if (dirPopup.MergeDireccion())
                            SetModified(LstDirecciones);
                    }
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void BtnDelDir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Direccion dir = LstDirecciones.SelectedItem as Direccion;
                if (dir != null)
                {
                    // The address is removed with deletion, and the last remaining one is selected
                    // if the selection was lost.
                    Actual.Direcciones.RemoveWithDelete(dir);
                    SetModified(LstDirecciones);
                    if (LstDirecciones.SelectedItem == null && Actual.Direcciones.Count > 0)
                        LstDirecciones.SelectedItem = Actual.Direcciones.Last();
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void CmbTipoDocIdentidad_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // The mask follows the document type now set on the employee.
                DocMask = (Actual.TipoDocIdentidad).Mascara;
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void LimiteMesMonto_EditValueChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // For a new employee, the remaining monthly amount starts equal to the limit:
                // entering 500 sets MontoRestanteMes to 500. Stored employees keep their current
                // balance.
                if (isCreation) { 
                    Actual.MontoRestanteMes = (decimal)LimiteMesMonto.EditValue;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void LimiteMesUnidades_EditValueChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same rule for units: a limit of 20 on a new employee leaves 20 units remaining.
                if (isCreation)
                {
                    Actual.UnidadesRestantesMes = (int)LimiteMesUnidades.EditValue;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #region Vendedor Mayorista

        /// <summary>
        /// Set from the seller record on load and by the checkbox. It drives the zone visibility in
        /// UpdateZona and the seller handling in SaveEntity.
        /// </summary>
        public bool EsVendedorMayorista { get; set; }
        public Zona VendedorMayoristaZona { get; set; }        

        private void LstDirecciones_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Change and delete act on the selected address, so both are enabled only while
                // one is selected.
                BtnDelDir.IsEnabled = BtnChangeDir.IsEnabled = LstDirecciones.SelectedItem != null;
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        #endregion

        private void ChkVendedorMayorista_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checking and unchecking both refresh the zone controls from the current flag.
                UpdateZona();
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void ChkVendedorMayorista_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateZona();
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }



        private void LnkFidelizacionClientes_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Opens the loyalty editor for this employee as a client of type Empleado, and
                    // reloads the grid when it is accepted.
                    FidelizacionClientes fidelizaciones = new FidelizacionClientes(App, Actual.IDCliente, TipoCliente.Empleado);
                    if (fidelizaciones.ShowPopup(ContainerWindow, wait))
                        GridFidelizaciones.ItemsSource = Facade.GetFidelizacionesCliente(Actual.GetEntityID());
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }


        private void bNewDetail_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    EntitySelectionData<Area> sel = SelectEntity<Area>(wait);
                    if (sel != null)
                    {
                        // Adding an area already in the list returns silently, so no duplicates
                        // are added and nothing is marked modified.
                        Area area = Facade.GetObjectByID<Area>(sel.ID, _QueryHelper);
                        foreach (Area item in Actual.Areas)
                        {
                            if (item.Equals(area))
                                return;
                        }
                        Actual.Areas.Add(area);
                        SetModified(GridAreasEmpleado);
                    }
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        private void bRemoveDetail_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // Removes the grid's selected area or areas from the employee's collection.
                RemoveFromGrid(GridAreasEmpleado, Actual.Areas);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }


        private void UpdateUser()
        {
            // Ensures an employee always has a User before its fields are edited.
            if (Actual != null && Actual.User == null)
                Actual.User = new Usuario();
        }

        private void UpdateZona()
        {
            // Zone label and combo are shown, and their validation is active, only for wholesale
            // sellers, so the hidden combo does not block saving other employees.
            LblZona.Visibility = CmbZona.Visibility = EsVendedorMayorista ? Visibility.Visible : Visibility.Collapsed;
            CmbZona.SetValidationRulesActive(EsVendedorMayorista);
        }

        #region Límites mensuales

        private void TableView_CellValueChanged(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            // Any cell edit marks every limit line for saving.
            UpdateLimitesUg = true;
        }

        #endregion
    }
}
