/*
 * Edits roles and the functions each one grants, shown as a tree of function groups with check
 * boxes. LoadData fetches every function plus the root groups. UpdateTree turns the current role's
 * Funciones into EnRol flags on that data. The Checked and Unchecked handlers go the other way,
 * adding functions to the role or removing them as boxes change. The _IsLoading flag is shared by
 * both directions so that flags set by UpdateTree do not feed back into the role, and a report
 * button builds a role-by-function matrix from the loaded roles.
 */
using DevExpress.Xpf.Editors;
using IPoint.Common.BL;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Interaction logic for MtoRoles.xaml
    /// </summary>
    public partial class MtoRoles : MtoBasico<Rol>
    {
        /// <summary>
        /// True only while UpdateTree is rewriting EnRol flags; while it is set, the check box
        /// handlers return without touching the role.
        /// </summary>
        private bool _IsLoading = false;
        /// <summary>
        /// Flat list of every function, used by UpdateTree for ID lookups and by the report for its
        /// rows; each LoadData call replaces it.
        /// </summary>
        private List<Funcion> _allFunciones;
        public ServerFacade ServerFacade { get { return (ServerFacade)Facade; } }
        /// <summary>
        /// Root groups for the tree; their Hijos hold functions and nested groups.
        /// </summary>
        public List<FuncionAgrupador> Funciones { get; set; }
        /// <summary>
        /// Derived from State, so WindowStateChanged must raise its change notification for
        /// bindings to follow it.
        /// </summary>
        public bool IsEditing { get { return State != EditState.NONE; } }

        public MtoRoles(IIPointApp app)
            : base(app)
        {
        }

        protected override List<Rol> NewItemList()
        {
            // Each role is loaded with its Funciones, which both UpdateTree and the report read.
            return ServerFacade.GetAllObject<Rol>(_QueryHelper, true, x => x.Funciones);
        }
        protected override void SaveEntity(Rol e, WaitCursorHelper wait)
        {
            ServerFacade.SaveRol(e);
        }

        protected override InitParams Initialize()
        {
            // Data is loaded before InitializeComponent so that Funciones is already set when the
            // XAML is built.
            LoadData();

            InitializeComponent();
            return new InitParams { ControlBasico = MtoControl };
        }

        protected override bool DoCancel(WaitCursorHelper wait)
        {
            var result = base.DoCancel(wait);
            // Reloading discards the EnRol flags toggled during the cancelled edit, and UpdateTree
            // then rebuilds them from the role as it now stands.
            LoadData();
            UpdateTree();
            return result;
        }

        public override void ActualChanged()
        {
            base.ActualChanged();
            UpdateTree();
        }

        public override void BarNewItemClicked()
        {
            UpdateTree();
            base.BarNewItemClicked();
        }

        public override void WindowStateChanged(EditState state)
        {
            base.WindowStateChanged(state);
            RaisePropertyChanged(this, x => x.IsEditing);
        }

        public override void SetModified(FrameworkElement sender)
        {
            // Check box changes made while not in an edit state do not mark the window as
            // modified.
            if (IsEditing)
                base.SetModified(sender);
        }


        private void Funcion_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!_IsLoading)
                {
                    CheckEdit chk = sender as CheckEdit;
                    // A Funcion tag changes only that function; a FuncionAgrupador tag cascades to
                    // every descendant through FuncionAgrupadorChecked.
                    if (chk.Tag is Funcion)
                    {
                        Funcion fun = chk.Tag as Funcion;
                        Actual.Funciones.Add(fun);
                    }
                    else if (chk.Tag is FuncionAgrupador)
                    {
                        FuncionAgrupadorChecked(chk.Tag as FuncionAgrupador, true);
                    }
                    SetModified((sender as CheckEdit));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void Funcion_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!_IsLoading)
                {
                    CheckEdit chk = sender as CheckEdit;
                    if (chk.Tag is Funcion)
                    {
                        Funcion fun = chk.Tag as Funcion;
                        Actual.Funciones.Remove(fun);
                    }
                    else if (chk.Tag is FuncionAgrupador)
                    {
                        FuncionAgrupadorChecked(chk.Tag as FuncionAgrupador, false);
                    }
                    SetModified((sender as CheckEdit));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        /// <summary>
        /// Sets EnRol on the group and, recursively, on every function and subgroup below it. Each
        /// leaf function is added to the role when check is true and removed when it is false.
        /// Example: checking a group with functions A and B and a subgroup holding C adds A, B and
        /// C.
        /// </summary>
        private void FuncionAgrupadorChecked(FuncionAgrupador agrupador, bool check)
        {
            if (agrupador != null)
            {
                agrupador.EnRol = check;
                agrupador.RaiseEnRol();
                if (agrupador.Hijos != null)
                {
                    foreach (var h in agrupador.Hijos)
                    {
                        if (h is Funcion)
                        {
                            (h as Funcion).EnRol = check;
                            (h as Funcion).RaiseEnRol();
                            if (check)
                                Actual.Funciones.Add((h as Funcion));
                            else
                                Actual.Funciones.Remove(h as Funcion);
                        }
                        else if (h is FuncionAgrupador)
                            FuncionAgrupadorChecked(h as FuncionAgrupador, check);
                    }
                }
            }
        }
        private void UpdateTree()
        {
            if (Actual == null)
                return;
            try
            {
                _IsLoading = true;
                // All flags are cleared first so that functions the role no longer has show as
                // unchecked.
                _allFunciones.ForEach(x => x.EnRol = false);
                foreach (var f in Actual.Funciones)
                {
                    // Matching is by ID rather than by reference. Every function in the role must
                    // exist in _allFunciones, because First throws when nothing matches.
                    var myFunction = _allFunciones.Where(x => x.ID == f.ID).First();
                    myFunction.EnRol = true;
                }
                // Only the root groups are notified here.
                foreach (var f in Funciones)
                    f.RaiseEnRol();
            }
            finally
            {
                // Reset in finally so that an exception cannot leave the check box handlers
                // disabled.
                _IsLoading = false;
            }
        }
        private void LoadData()
        {
            _allFunciones = Facade.GetAllObject<Funcion>(_QueryHelper, true);
            Funciones = ServerFacade.GetAllFuncionAgrupadorRoot(_QueryHelper);

            RaisePropertyChanged(this, x => x.Funciones);
        }

        /// <summary>
        /// Builds a matrix with one row per function and one column per role, marking "X" where the
        /// role's Funciones contains that function. With 3 roles the table has 5 columns: Grupo,
        /// Funcion and the 3 role columns.
        /// </summary>
        private void btnGenerateReport_Click(object sender, RoutedEventArgs e)
        {
            var roles = ListItems;
            DataTable report = new DataTable();
            report.Columns.Add("Grupo", typeof(string));
            report.Columns.Add("Funcion", typeof(string));
            for (int i = 0; i < roles.Count; i++)
            {
                // Role names become column names; if two roles have the same transformed name,
                // Columns.Add throws DuplicateNameException.
                report.Columns.Add((roles[i].Nombre.QuitSpaces_Dots_Dash().ToUniversalCharacters()), typeof(string));
            }
            foreach (var f in _allFunciones)
            {
                var dr = report.NewRow();
                dr[0] = f.FuncionAgrupadorAplanado;
                dr[1] = f.Descripcion;
                for (int j = 0; j < roles.Count; j++)
                {
                    // Role columns start after the two fixed columns, hence j + 2. Example: with
                    // two roles where only the first holds f, the row reads group, description,
                    // "X", "".
                    dr[j + 2] = (roles[j].Funciones.Contains(f) ? "X" : "");
                }
                report.Rows.Add(dr);
            }

            var rv = new MtoRolesView(App);
            rv.SetData(report);
            rv.IsPopupMaximized = true;
            rv.ShowPopup(ContainerWindow);
        }
    }
}
