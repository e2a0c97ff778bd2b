/*
 * Edits security permissions, each linking a user, a role and an entity of the business structure.
 * One tab picks a user and lists that user's roles on each entity; the other picks a role and
 * lists its users. The tree's only root is the business group, and choosing a node sets the
 * current entity. UpdateEntidad first folds the grid's additions and deletions into the working
 * set of the selected user or role, then reloads the direct and inherited rows for that entity.
 * Saving compares the working set with the loaded permissions and sends only deleted IDs and new
 * permissions to the server facade. Changing user, role or tab first offers to save pending edits,
 * and restores the previous choice if cancelled.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Utils;
using IPoint.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BeldeVik.Ediciones.Seguridad
{
  /// <summary>
  /// Lógica de interacción para AsignacionPermisos.xaml
  /// </summary>
  public partial class AsignacionPermisos : CasoUso
  {
    /// <summary>
    /// Roles sorted by name; they feed the roles lookup, and the first one is the default role of a
    /// new row in the roles grid.
    /// </summary>
    private List<Rol> _Roles;

    /// <summary>
    /// Tree source with the complete business group as its single root node.
    /// </summary>
    public ObservableCollection<GrupoComercial> ListGC { get; set; }
    /// <summary>
    /// Rows bound to whichever grid the active tab shows: the working-set permissions on the
    /// current entity only.
    /// </summary>
    public ObservableCollection<PermisoSeguridad> ListPermisos { get; set; }
    public ObservableCollection<PermisoSeguridad> ListPermisosHeredados { get; set; }
    public ObservableCollection<Funcion> ListFunciones { get; set; }

    /// <summary>
    /// Set while the tree selection is being restored in code, so the handler ignores the change it
    /// causes itself.
    /// </summary>
    private bool _blockTreeSelectedItemChanged = false;


    private ISTEntity _entidadSistema;
    private Usuario _usuario;
    private Rol _rol;
    /// <summary>
    /// Working set: every permission of the selected user or role across all entities, including
    /// unsaved grid edits once UpdateEntidad has merged them.
    /// </summary>
    private List<PermisoSeguridad> _permisosSelected;
    /// <summary>
    /// Rows loaded into ListPermisos for the current entity; UpdateEntidad compares it with
    /// ListPermisos to find what the user added or removed.
    /// </summary>
    private List<PermisoSeguridad> _currentPermisos;

    private GrupoComercial _gc;

    public UsuarioSelectionData SelectedUsuario { get; set; }
    public Rol SelectedRol { get; set; }

    public AsignacionPermisos(IIPointApp app)
			: base(app)
		{
			// Asegurarse que estamos usando el BL correcto
			if (!(Facade is IPoint.Server.BL.ServerFacade))
				throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

      ListFunciones = new ObservableCollection<Funcion>();
      
      // The loaded business group is both the tree root and the entity that is current until a
      // tree node is chosen.
      _gc = IPoint.Server.BL.ServerFacade.GetCompleteGrupoComercial(false, _QueryHelper);
      ListGC = new ObservableCollection<GrupoComercial>();
      ListGC.Add(_gc);
      ListPermisos = new ObservableCollection<PermisoSeguridad>();
      ListPermisosHeredados = new ObservableCollection<PermisoSeguridad>();
      _entidadSistema = _gc;
      _permisosSelected = new List<PermisoSeguridad>();
      _currentPermisos = new List<PermisoSeguridad>();
      _Roles = Facade.GetAllObject<Rol>(_QueryHelper).OrderBy(x => x.Nombre).ToList();
      // The resource lookups below must come after InitializeComponent, because that call creates
      // the Resources entries.
      InitializeComponent();
      (Resources["itemStyleSelector"] as AsignacionPermisosTreeViewItemStyleSelector).Mto = this;
      (Resources["rolesLookup"] as CollectionViewSource).Source = _Roles;
      // Loads the working set for whichever tab starts selected and binds the grids.
      UpdateMainTab();
    }
    
    private void SelectUsuario_EntityChanged(object sender, EntityChangeEventArgs e)
    {
      try
			{
				using (WaitCursorHelper wait = WaitCursor())
				{
					bool cancel;
					// Pending edits belong to the previous user; if the prompt or the save is
					// cancelled, the selector is reset to the user still loaded.
					PromptAndSave(out cancel, false, wait);
					if (cancel)
					{
						SelectedUsuario = new UsuarioSelectionData().CreateSelectionDataFromEntity(_usuario) as UsuarioSelectionData;
						RaisePropertyChanged(x => x.SelectedUsuario);
						return;
					}
				}
        long usuarioID = 0;
        // DoSave calls this handler with null arguments to reload the current user after saving.
        if (e == null && _usuario != null)
          usuarioID = _usuario.ID;
        else if (e.NewValue != null)
          usuarioID = ((e.NewValue) as EntitySelectionData).ID;
        if (usuarioID != 0)
          _usuario = Facade.GetObjectByID<Usuario>(usuarioID, null, true, x => x.PermisosSeguridad[0].Rol.Funciones);
        else
          _usuario = null;
        UpdateUsuario();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
    }

    private void CmbRoles_EditValueChanged(object sender, System.Windows.RoutedEventArgs e)
    {
      try
      {
				bool cancel;
				using (WaitCursorHelper wait = WaitCursor())
				{
					PromptAndSave(out cancel, false, wait);
					if (cancel)
					{
						SelectedRol = _rol;
						RaisePropertyChanged(x => x.SelectedRol);
						return;
					}
				}
				// Loads the role with each permission's user and employee, which UpdateRol needs
				// for the enabled-employee filter.
				_rol = Facade.GetObjectByID<Rol>(SelectedRol.ID, null, true, x => x.PermisosSeguridad[0].Usuario.Empleado);
				UpdateRol();
      }
      catch(Exception ex)
      {
        ExceptionHandler.HandleException(ex, this);
      }
    }

    private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      try
      {
        if (_blockTreeSelectedItemChanged)
          return;

        // Leaving an entity while the focused row lacks its user or role would carry an incomplete
        // permission into the working set, so the old node is selected again.
        if (!ValidateRow())
        {
          e.Handled = true;
          _blockTreeSelectedItemChanged = true;
          try
          {
            IPoint.Commons.UI.TreeViewHelper.SelectItem(Tree, e.OldValue);
          }
          finally
          {
            _blockTreeSelectedItemChanged = false;
          }
          return;
        }
      
        _entidadSistema = e.NewValue as ISTEntity;
        // Merges the grid's edits for the previous entity before the rows are reloaded for the new
        // one.
        UpdateEntidad();
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(ex, this);
      }
    }

    private void NewRol_Click(object sender, ItemClickEventArgs e)
    {
      try
      {
        UIHelper.HandleNewItem(GrdRoles);
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(ex, this);
      }
    }

    private void DeleteRol_Click(object sender, ItemClickEventArgs e)
    {
      try
      {
        // The row leaves ListPermisos only; the next UpdateEntidad turns the removal into a
        // removal from the working set.
        this.RemoveFromGrid(GrdRoles, ListPermisos);
        IsModified = true;
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(ex, this);
      }
    }

    private void NewUsuario_Click(object sender, ItemClickEventArgs e)
    {
      try
      {
        UIHelper.HandleNewItem(GrdUsuarios);
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(ex, this);
      }
    }

    private void DeleteUsuario_Click(object sender, ItemClickEventArgs e)
    {
      try
      {
        this.RemoveFromGrid(GrdUsuarios, ListPermisos);
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(ex, this);
      }
    }

    private void RolesTableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
    {
      try
      {
        GridControlHelper.SetModified((sender as TableView).Grid, e, this);
        IsModified = true;
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(ex, this);
      }
    }

    private void UsuariosTableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
    {
      try
      {
        GridControlHelper.SetModified((sender as TableView).Grid, e, this);
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(ex, this);
      }
    }

    private void TableView_InitNewRowPermisos_GrdUsuarios(object sender, InitNewRowEventArgs e)
    {
      try
      {
        PermisoSeguridad permiso = (PermisoSeguridad)(sender as TableView).Grid.GetRow(e.RowHandle);
        if (permiso != null)
        {
          // A new row in the users grid is bound to the current entity and the role chosen in the
          // combo; the user is then entered in the grid.
          permiso.IDEntidad = _entidadSistema.ID;
          permiso.Entidad = IPoint.Server.BL.ServerFacade.EstructuraToEntidad(_entidadSistema);
          permiso.Rol = CmbRoles.SelectedItem as Rol;
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(ex, this);
      }
    }

    private void TableView_InitNewRowPermisos_GrdRoles(object sender, InitNewRowEventArgs e)
    {
      try
      {
        PermisoSeguridad permiso = (PermisoSeguridad)(sender as TableView).Grid.GetRow(e.RowHandle);
        if (permiso != null)
        {
          permiso.IDEntidad = _entidadSistema.ID;
          permiso.Entidad = IPoint.Server.BL.ServerFacade.EstructuraToEntidad(_entidadSistema);
          // A new row in the roles grid is bound to the current entity and user, with the first
          // sorted role as default.
          permiso.Rol = _Roles.First();
          permiso.IDUsuario = _usuario.ID;
        }
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(ex, this);
      }
    }

    private void TableView_FocusedRowHandleChangedPermisos(object sender, FocusedRowHandleChangedEventArgs e)
    {
      try
      {
        // Refreshes the grid's enabled state and the remove button for the newly focused row.
        UpdateControls();
      }
      catch (Exception ex)
      {
				ExceptionHandler.HandleException(ex, this);
			}
    }

    private void RolesTableView_ValidateRow(object sender, GridRowValidationEventArgs e)
    {
      try
      {
        if (e.Row != null)
          e.IsValid = ValidateRow();
      }
      catch (Exception ex)
      {
				ExceptionHandler.HandleException(ex, this);
			}
    }

    private void UsuariosTableView_ValidateRow(object sender, GridRowValidationEventArgs e)
    {
      try
      {
        if (e.Row != null)
          e.IsValid = ValidateRow();
      }
      catch (Exception ex)
      {
				ExceptionHandler.HandleException(ex, this);
			}
    }

    private void DXTabControl_SelectionChanging(object sender, TabControlSelectionChangingEventArgs e)
    {
      try
      {
				bool cancel = false;
				using (WaitCursorHelper wait = WaitCursor())
				{
					try
					{
						// A business error raised while saving is shown and treated as a cancel,
						// so the tab does not change with unsaved edits.
						PromptAndSave(out cancel, false, wait);
					}
					catch (BusinessException bex)
					{
						ExceptionHandler.HandleException(bex, ContainerWindow);
						cancel = true;
					}
					if (cancel)
					{
						e.Cancel = true;
						return;
					}
				}
      }
      catch (Exception ex)
      {
        ExceptionHandler.HandleException(ex, this);
      }
    }

    private void Tabs_SelectionChanged(object sender, DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs e)
    {
      UpdateMainTab();
    }
    
    private void DXTabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
    {
      try
      {
        // Recomputes the rows and functions when the functions tab is shown.
        if ((sender as DXTabControl).SelectedItem == TabFunciones)
          UpdateEntidad();
      }
      catch (Exception ex)
      {
				ExceptionHandler.HandleException(ex, this);
			}
    }

    private void TableView_ShowingEditor(object sender, ShowingEditorEventArgs e)
    {
      // Permitir edición solo en las filas nuevas
      if (!(e.RowHandle < 0))
        e.Cancel = true;
    }

    public override void SetModified(FrameworkElement sender)
    {
      // Picking a user in the selector control is navigation, not an edit, so it does not mark the
      // page as modified.
      if (sender is EntitySelectionEdit)
        return;
      base.SetModified(sender);
    }

    protected override System.Windows.Media.Visual ModificationControlContainer
    {
      get { return null; }
    }

    protected override bool DoSave(bool closing, WaitCursorHelper wait)
    {
      // Folds the current grid's edits into the working set before comparing it with the loaded
      // permissions.
      UpdateEntidad();
      if (Tabs.SelectedItem == TabRoles)
      {
        // With no user or role selected there is nothing to save, and the save reports failure.
        if (_usuario == null)
          return false;
        DoSavePrivate(_usuario.PermisosSeguridad);
      }
      else if (Tabs.SelectedItem == TabUsuarios)
      {
        if (_rol == null)
          return false;
        // Permissions of disabled employees are not listed, but they stay as they are.
        _permisosSelected.AddRange(_rol.PermisosSeguridad.Where(x => !x.Usuario.Empleado.EmpleadoHabilitado).Except(_permisosSelected).ToList());
        DoSavePrivate(_rol.PermisosSeguridad);
      }
      else
        return true;

      // Reloads the saved user and role through the change handlers. A null argument tells
      // SelectUsuario_EntityChanged to reuse _usuario.ID. The active tab's reload runs last,
      // because each reload replaces the working list.
      if (Tabs.SelectedItem == TabUsuarios && _usuario != null)
        SelectUsuario_EntityChanged(null, null);
      // Re-runs the role handler so the role and its users are loaded again from the server after
      // the save.
      if (CmbRoles.SelectedItem != null)
        CmbRoles_EditValueChanged(null, null);
      if (Tabs.SelectedItem == TabRoles && _usuario != null)
        SelectUsuario_EntityChanged(null, null);

      return true;
    }

    private void DoSavePrivate(TrackableCollection<PermisoSeguridad> permisosOriginales)
    {
      // Recorrer permisos eliminados y modificados para veriticar si son paa un nuevo objeto
      List<PermisoSeguridad> removed = permisosOriginales.Except(_permisosSelected).ToList();
      foreach (PermisoSeguridad p in removed)
      {
        // Example: loaded permission with ID 5 on entity E, role R, user U is deleted, then an
        // identical new row with ID 0 is added. Here the new row is swapped for the original, so
        // no ID is deleted and nothing is inserted.
        PermisoSeguridad permisoNuevo = _permisosSelected.Where(x => x.Entidad == p.Entidad && x.IDEntidad == p.IDEntidad && x.IDRol == p.IDRol && x.IDUsuario == p.IDUsuario && x.ID == 0).FirstOrDefault();
        if (permisoNuevo != null)
        {
          _permisosSelected.Remove(permisoNuevo);
          _permisosSelected.Add(p);
        }
      }

      // After the swap, only originals with no new twin are left to delete on the server.
      List<long> IDsPermisoEliminados = permisosOriginales.Except(_permisosSelected).Select(x => x.IDPermisoSeguridad).ToList();
      List<PermisoSeguridad> permisosEditados = new List<PermisoSeguridad>();
      foreach (PermisoSeguridad p in _permisosSelected)
      {
        // A permission counts as new only if no loaded permission and no permission already queued
        // has the same entity, entity ID, role ID and user ID, so duplicate new rows are sent
        // once.
        if (!permisosOriginales.Where(x => x.Entidad == p.Entidad && x.IDEntidad == p.IDEntidad && x.IDRol == p.IDRol && x.IDUsuario == p.IDUsuario).Any() &&
          !permisosEditados.Where(x => x.Entidad == p.Entidad && x.IDEntidad == p.IDEntidad && x.IDRol == p.IDRol && x.IDUsuario == p.IDUsuario).Any())
          permisosEditados.Add(p); // Sólo agregar los nuevos PermisosSeguridad
      }
      (Facade as IPoint.Server.BL.ServerFacade).SavePermisosSeguridad(IDsPermisoEliminados, permisosEditados);
      IsModified = false;
    }

    public override FrameworkElement ContentTitleElement
    {
      get { return ContentTitle; }
    }

    private object SearchUsuarioByCode(string code, WaitCursorHelper wait)
    {
      // Returns the first user matching the code as selection data for the user selector.
      return Facade.GetUsuariosByFilters(null, code, null, null, true, _QueryHelper).FirstOrDefault();
    }

    /// <summary>
    /// Servicio para Seleccionar un Usuario
    /// </summary>
    public object SearchUsuarioClick(WaitCursorHelper wait)
    {
      bool cancel;
      // Picking another user replaces the working set, so pending edits are offered for saving
      // first and a cancel aborts the search.
      PromptAndSave(out cancel, false, wait);
      if (cancel)
        return null;
      return SelectEntity<Usuario>(wait);
    }

		private object SearchUsuarioGridByCode(string code, WaitCursorHelper wait)
		{
			UsuarioSelectionData usu = Facade.GetUsuariosByFilters(null, code, null, null, true, _QueryHelper).FirstOrDefault();
			if (usu == null)
				return null;
			// Grid cells hold a full Usuario, so the matching user is loaded as an entity rather
			// than returned as selection data.
			return Facade.GetObjectByID<Usuario>(usu.ID, _QueryHelper, true);
		}

		public object SearchUsuarioGridClick(WaitCursorHelper wait)
		{
			EntitySelectionData<Usuario> d = SelectEntity<Usuario>(wait);
			if (d != null)
				return Facade.GetObjectByID<Usuario>(d.ID, _QueryHelper, true);
			else
				return null;
		}

    /// <summary>
    /// Returns true only when nothing was pending or the save succeeded; cancel is set when the
    /// user cancels or the save fails.
    /// </summary>
    private bool PromptAndSave(out bool cancel, bool closing, WaitCursorHelper wait)
    {
      cancel = false;
			bool retval = false;
      switch (PromptSave(wait))
      {
        case PromptSaveResult.Yes:
          // A failed save is treated as a cancel, so the caller keeps the current selection and
          // edits.
          if (Save(closing, wait))
            retval = true;
          else
            cancel = true;
          break;
        case PromptSaveResult.No:
          break;
        case PromptSaveResult.Nothing:
          retval = true;
          break;
        case PromptSaveResult.Cancel:
          cancel = true;
          break;
      }
      // After a No answer the unsaved edits are dropped by clearing the modified flag.
      if (!cancel)
        IsModified = false;
      return retval;
    }

    private void UpdateRol()
    {
      if (_rol == null)
        _permisosSelected = new List<PermisoSeguridad>();
      else
        _permisosSelected = new List<PermisoSeguridad>(_rol.PermisosSeguridad.Where(x => x.Usuario.Empleado.EmpleadoHabilitado).ToList());
      // Emptying both lists first leaves nothing for UpdateEntidad to merge, so rows of the
      // previous role do not leak into the new working set.
      _currentPermisos.Clear();
      ListPermisos.Clear();
      ListPermisosHeredados.Clear();
      UpdateEntidad();
    }

    private void UpdateUsuario()
    {
      if (_usuario == null)
        _permisosSelected = new List<PermisoSeguridad>();
      else
        _permisosSelected = new List<PermisoSeguridad>(_usuario.PermisosSeguridad);
      // Emptying both lists first leaves nothing for UpdateEntidad to merge, so rows of the
      // previous user do not leak into the new working set.
      _currentPermisos.Clear();
      ListPermisos.Clear();
      ListPermisosHeredados.Clear();
      UpdateEntidad();
    }

    private void UpdateControls()
    {
      if (Tabs.SelectedItem == TabRoles)
      {
				GrdRoles.IsEnabled = _usuario != null && _entidadSistema != null;
				// Removing is allowed only on a focused existing row, not on the grid's new-item
				// row.
				bRemoveRol.IsEnabled = _usuario != null && GrdRoles.GetFocusedRow() != null && GrdRoles.View.FocusedRowHandle != DataControlBase.NewItemRowHandle;
      }
      else if (Tabs.SelectedItem == TabUsuarios)
      {
				GrdUsuarios.IsEnabled = _rol != null && _entidadSistema != null;
				bRemoveUsuario.IsEnabled = _rol != null && GrdUsuarios.GetFocusedRow() != null && GrdUsuarios.View.FocusedRowHandle != DataControlBase.NewItemRowHandle;
      }
    }

    private void UpdateEntidad()
    {
      // Actualiza Permisos Seleccionados (en caso de cambio de entidad)
      ListPermisos.Except(_currentPermisos).ToList().ForEach(x => _permisosSelected.Add(x));
      _currentPermisos.Except(ListPermisos).ToList().ForEach(x => _permisosSelected.Remove(x));

      UpdateControls();
      // With no entity the merge still runs, but nothing is reloaded.
      if (_entidadSistema == null)
        return;

      // Rebuilds the grid rows from the working set filtered to the current entity, and keeps the
      // loaded copy for the next comparison.
      _currentPermisos = IPoint.Server.BL.ServerFacade.GetPermisosEntidad(_entidadSistema, _permisosSelected);
      ListPermisos.Clear();
      _currentPermisos.ForEach(p => ListPermisos.Add(p));
      ListPermisosHeredados.Clear();
      // Permissions the current entity gets from higher levels of the structure, computed from the
      // same working set.
      List<PermisoSeguridad> listPermisosHeredados = IPoint.Server.BL.ServerFacade.GetPermisosHeredadosEntidad(_entidadSistema, _permisosSelected);
      listPermisosHeredados.ForEach(p => ListPermisosHeredados.Add(p));

      if (Tabs.SelectedItem == TabRoles)
      {
        ListFunciones.Clear();
        // Functions granted to the user on this entity, listed only for the user tab.
        IPoint.Server.BL.ServerFacade.GetFunciones(_permisosSelected, _entidadSistema).ForEach(f => ListFunciones.Add(f));
        if (GrdRoles != null)
        {
          // Moving focus away first makes MoveFirstRow a real change, so the focused-row handler
          // runs again.
          GrdRoles.View.FocusedRowHandle = -1;
          GrdRoles.View.MoveFirstRow();
        }
      }
      else if (Tabs.SelectedItem == TabUsuarios)
      {
        if (GrdUsuarios != null)
        {
          GrdUsuarios.View.FocusedRowHandle = -1;
          GrdUsuarios.View.MoveFirstRow();
        }
      }
    }

    private bool ValidateRow()
    {
      PermisoSeguridad p = null;
      if (Tabs.SelectedItem == TabUsuarios)
      {
        p = GrdUsuarios.GetFocusedRow() as PermisoSeguridad;
        if (p == null)
          return true;
        // In the users tab a row is valid once it has a user; a missing focused row counts as
        // valid.
        return p == null || p.Usuario != null;
      }
      else if (Tabs.SelectedItem == TabRoles)
      {
        p = GrdRoles.GetFocusedRow() as PermisoSeguridad;
        if (p == null)
          return true;
        // In the roles tab a row is valid once it has a role.
        return p == null || p.Rol != null;
      }
      else
        throw new ErrorDeProgramacionException("Caso imposible");
    }

    private void UpdateMainTab()
    {
      if (Tabs.SelectedItem == TabUsuarios)
      {
        // Unbinds the roles grids so that only the users grid shows the shared ListPermisos.
        UpdateRol();
        GrdRoles.ItemsSource = null;
        GrdRolesHeredados.ItemsSource = null;
        GrdUsuarios.ItemsSource = ListPermisos;
      }
      else if (Tabs.SelectedItem == TabRoles)
      {
        UpdateUsuario();
        GrdUsuarios.ItemsSource = null;
				GrdRoles.ItemsSource = ListPermisos;
        GrdRolesHeredados.ItemsSource = ListPermisosHeredados;
      }
    }

    private delegate void FocusDelegate();
  }
}
