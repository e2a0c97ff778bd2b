/*
 * Maintains CambioTipoEmpleado records, each linking a TipoEmpleadoDesde, a TipoEmpleadoHasta and
 * a day count, for all Sucursal rows or for one branch or branch group picked in a combo. The
 * constructor fills the TipoEmpleado lookup, resets the form, builds the combo items from the
 * branches and their groups, and loads the grid. Saving checks CheckCanSave, builds one record per
 * target branch (or a single record with no branch), sends them to the facade, then CleanAfterSave
 * resets the bound properties and reloads the grid through DoSearch. Deleting takes the focused
 * grid row, asks for confirmation and reloads.
 */
using System.Collections.Generic;
using IPoint.Server.BL;
using IPoint.Commons.Utils;
using System;
using IPoint.Entities;
using System.Windows;
using System.Windows.Media;
using System.Linq;
using DevExpress.Xpf.Grid;
using IPoint.Commons.UI.Interfaces;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.BaseWindows;
using System.Linq.Expressions;
using IPoint.Common.BL;

namespace BeldeVik.Misc
{
    public partial class MtoCambioTipoEmpleado : CasoUso
    {
        #region Propiedades


        public ServerFacade Facade
        {
            // The base facade is cast with "as", so if it is not a ServerFacade this returns null
            // and the first facade call throws, which the handlers pass to ExceptionHandler.
            get { return base.Facade as ServerFacade; }
        }

        public TipoEmpleado TipoEmpleadoDesde { get; set; }
        public TipoEmpleado TipoEmpleadoHasta { get; set; }
        /// <summary>
        /// Holds either a single-branch item (Sucursal set) or a group item (Sucursal null, Grupo
        /// set); getIdSucursalesSeleccionadas expands the group case into its branches.
        /// </summary>
        public MtoCambioTipoEmpleadoSucursalGrupoItem SucursalGrupoActual { get; set; }
        public bool TodasSucursales { get; set; }        
        /// <summary>
        /// Kept as decimal but saved through Convert.ToInt32, which rounds half to even: 2.5 is
        /// saved as 2 and 3.5 as 4.
        /// </summary>
        public decimal Dias { get; set; }

        protected override Visual ModificationControlContainer
        {
            get { return null; }
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        #endregion

        #region Constructor

        public MtoCambioTipoEmpleado(IIPointApp app)
            : base(app)
        {
            IsModificationControlEnabled = false;
            // Must run before the resource lookup, because the CollectionViewSource only exists
            // once the XAML has been loaded.
            InitializeComponent();
            (Resources["tipoEmpleadoLookup"] as System.Windows.Data.CollectionViewSource).Source = Facade.GetAllObject<TipoEmpleado>(_QueryHelper);
            
            // Sets the defaults, Dias = 1 and every selection cleared, before the combo is filled.
            CleanAfterSave();

            // The include path loads each branch's groups together with the groups' own branch
            // lists, which getIdSucursalesSeleccionadas later reads when a group is chosen.
            var sucursales = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper, true, x => x.GruposSucursales[0].Sucursales);                                                
            var lookUpData = new List<MtoCambioTipoEmpleadoSucursalGrupoItem>();

            foreach(var sucursal in sucursales)
            {
                if (sucursal.GruposSucursales.Any())
                {
                    foreach (var grupo in sucursal.GruposSucursales)
                    {
                        // A group item is added only the first time its group is met, and each
                        // branch inside it follows. For example, A and B both in G1 give G1, A, B;
                        // a branch in two groups appears once under each. A branch with no group
                        // gets one item with Grupo null.
                        if (!lookUpData.Any(x => x.Grupo != null && x.Grupo.ID == grupo.ID))
                            lookUpData.Add(new MtoCambioTipoEmpleadoSucursalGrupoItem
                            {
                                Grupo = grupo,
                                Sucursal = null
                            });
                        lookUpData.Add(new MtoCambioTipoEmpleadoSucursalGrupoItem
                        {
                            Grupo = grupo,
                            Sucursal = sucursal
                        });
                    }
                }
                else
                    lookUpData.Add(new MtoCambioTipoEmpleadoSucursalGrupoItem
                    {
                        Grupo = null,
                        Sucursal = sucursal
                    });
            }

            CmbSucursales.ItemsSource = lookUpData;
            DoSearch();
        }

        #endregion        

        

        /// <summary>
        /// Only re-evaluates CheckCanSave; its result is discarded here, so this has no visible
        /// effect beyond reporting exceptions.
        /// </summary>
        private void CmbSucursales_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckCanSave();
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private void CheckEdit_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Does nothing until the combo is loaded, so checked-state changes raised during
                // construction leave it untouched.
                if (CmbSucursales.IsLoaded && CmbSucursales != null)
                {
                    CmbSucursales.IsEnabled = false;
                    CmbSucursales.Visibility = Visibility.Hidden;
                    // Gives the hidden combo a value, defaulting to the first item.
                    if (CmbSucursales.SelectedItem == null)
                        CmbSucursales.SelectedIndex = 0;
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private void CheckEdit_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CmbSucursales.IsLoaded && CmbSucursales != null)
                {
                    CmbSucursales.IsEnabled = true;                                        
                    CmbSucursales.Visibility = Visibility.Visible;
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private void NewCambioTipoEmpleado_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An incomplete form returns silently, with no message shown.
                if (!CheckCanSave())
                    return;

                List<CambioTipoEmpleado> cte = new List<CambioTipoEmpleado>();
                // The all-branches case yields exactly one record with a null IDSucursal and
                // TipoSucursal false; otherwise there is one record per branch with TipoSucursal
                // true, so a group of three branches saves three records.
                if (TodasSucursales)
                {
                    cte.Add(new CambioTipoEmpleado
                    {
                        IDTipoEmpleadoDesde = TipoEmpleadoDesde.ID,
                        IDTipoEmpleadoHasta = TipoEmpleadoHasta.ID,
                        IDSucursal = null,
                        DiasCambio = Convert.ToInt32(Dias),
                        TipoSucursal = false
                    });
                    
                }
                else
                {
                    var ids = getIdSucursalesSeleccionadas();
                    if (ids != null && ids.Count > 0)
                    {
                        ids.ForEach(x => cte.Add(new CambioTipoEmpleado
                        {
                            IDTipoEmpleadoDesde = TipoEmpleadoDesde.ID,
                            IDTipoEmpleadoHasta = TipoEmpleadoHasta.ID,
                            IDSucursal = x.ID,
                            DiasCambio = Convert.ToInt32(Dias),
                            TipoSucursal = true
                        }));
                    }
                }


                // A chosen group with no branches produces no records, so nothing is saved and the
                // form keeps its values.
                if (cte.Any())
                {
                    Facade.SaveCambioTipoEmpleado(cte);
                    CleanAfterSave();
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private void bRemoveCambioTipoEmpleado_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wc = WaitCursor())
                {
                    // Rows of any other type, or no focused row, end the handler without deleting
                    // anything.
                    var cambioTipoEmpleado = GridDataCambiosTipoEmpleado.GetFocusedRow() as CambioTipoEmpleadoSelectionData;
                    if (cambioTipoEmpleado == null)
                        return;                    

                    // The wait cursor is handed to the confirmation dialog, and declining leaves
                    // the record and the grid untouched.
                    if (!MessageHandler.ShowConfirmDeleteMessage(ContainerWindow, typeof(CambioTipoEmpleado), wc))
                        return;

                    Facade.DeleteCambioTipoEmpleado(cambioTipoEmpleado.ID);
                    DoSearch();
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private void CmbTipoEmpleadoDesde_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
                // The error is raised only when TipoEmpleadoHasta is already set and this value is
                // empty or has the same ID, so "from" and "to" can never be the same type. The
                // Hasta handler below mirrors this check.
                if (TipoEmpleadoHasta != null && (e.Value == null
                    || TipoEmpleadoHasta.ID == ((TipoEmpleado)e.Value).ID))
                    e.SetError(Properties.Labels.MtoCambioTipoEmpleado_RangoEmpleadoInvalido, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private void CmbTipoEmpleadoHasta_Validate(object sender, ValidationEventArgs e)
        {
            try
            {
                if (TipoEmpleadoDesde != null && (e.Value == null
                    || TipoEmpleadoDesde.ID == ((TipoEmpleado)e.Value).ID))
                    e.SetError(Properties.Labels.MtoCambioTipoEmpleado_RangoEmpleadoInvalido, DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);                    
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private bool CheckCanSave()
        {
            // Saving needs both types, a positive Dias, and either the all-branches flag or a
            // combo selection; a selected group with no branches still passes, and that case is
            // then handled when saving.
            if (TipoEmpleadoDesde != null && TipoEmpleadoHasta != null && Dias > 0
                && (TodasSucursales || SucursalGrupoActual != null) )
                return true;
            return false;
        }

        private void DoSearch()
        {
            try
            {
                // The grid is replaced with the full list each time, with no filter applied.
                using (WaitCursor())
                {
                    var registros = Facade.GetCambiosTipoEmpleado();
                    GridDataCambiosTipoEmpleado.ItemsSource = registros;
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private void CleanAfterSave()
        {
            TipoEmpleadoDesde = null;
            // The properties are plain auto-properties, so each reset must be announced by hand or
            // the bound editors keep showing the old values.
            RaisePropertyChanged<MtoCambioTipoEmpleado>(this, x=>x.TipoEmpleadoDesde);
            TipoEmpleadoHasta = null;
            RaisePropertyChanged<MtoCambioTipoEmpleado>(this, x => x.TipoEmpleadoHasta);            
            SucursalGrupoActual = null;
            RaisePropertyChanged<MtoCambioTipoEmpleado>(this, x => x.SucursalGrupoActual);            
            TodasSucursales = false;
            RaisePropertyChanged<MtoCambioTipoEmpleado>(this, x => x.TodasSucursales);
            Dias = 1;
            RaisePropertyChanged<MtoCambioTipoEmpleado>(this, x => x.Dias);

            // Reloads the grid, so a record that has just been saved appears straight away.
            DoSearch();
        }


        /// <summary>
        /// Returns null when all branches are flagged, and an empty list when nothing is selected
        /// or the group has no branches; a branch item takes precedence over its group.
        /// </summary>
        private List<EntityID<Sucursal>> getIdSucursalesSeleccionadas()
        {
            var listData = new List<EntityID<Sucursal>>();
            
            if (TodasSucursales)
                return null;           

            if (SucursalGrupoActual != null && SucursalGrupoActual.Sucursal != null)
            {
                listData.Add(SucursalGrupoActual.Sucursal.GetEntityID());
            }
            else if(SucursalGrupoActual != null && SucursalGrupoActual.Grupo != null && SucursalGrupoActual.Grupo.Sucursales != null && SucursalGrupoActual.Grupo.Sucursales.Count >0)
            {
                foreach (var sucursal in SucursalGrupoActual.Grupo.Sucursales )
                    listData.Add(sucursal.GetEntityID());
            }

            return listData;
        }
    }

    /// <summary>
    /// One entry of the branch combo: a group entry has Sucursal null, and a branch entry has
    /// Sucursal set (Grupo may be set too).
    /// </summary>
    public class MtoCambioTipoEmpleadoSucursalGrupoItem
    {
        public GrupoSucursales Grupo { get; set; }
        public Sucursal Sucursal { get; set; }

        /// <summary>
        /// Supplies the combo's display text, the branch name when a branch is present and
        /// otherwise the group name.
        /// </summary>
        public override string ToString()
        {
            if (Sucursal != null) return Sucursal.Nombre;
            return Grupo.Nombre;
        }
    }
}
