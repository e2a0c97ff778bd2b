using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.BaseWindows
{
    // The views of a screen's bar: named layouts of its main grid, kept per user or public.
    public abstract partial class CasoUso
    {
        GridControl _viewsGrid;
        LookUpEditExtended _viewsCombo;

        string ViewsCaso => GetType().FullName + "." + _viewsGrid?.Name;
        CasoUsoGridView SelectedView => _viewsCombo?.SelectedItem as CasoUsoGridView;

        /// <summary>Names the grid whose layout the bar's views save and restore.</summary>
        protected void SetManinGridForCasosUsoGridView(GridControl grid)
        {
            _viewsGrid = grid;
            LoadViews();
        }

        void LoadViews()
        {
            if (_viewsGrid == null || _viewsCombo == null || Facade == null) return;
            _viewsCombo.DisplayMember = "Nombre";
            _viewsCombo.ItemsSource = Facade.GetCasoUsoGridViews(ViewsCaso, App.SessionManager?.Usuario?.ID);
        }

        // Layout text: one "field|visible|group|width" entry per column, separated by ';'.
        string CaptureLayout() => string.Join(";", _viewsGrid.Columns.Where(c => c.FieldName != null)
            .Select(c => string.Join("|", c.FieldName, c.Visible, c.GroupIndex, ((double)c.Width).ToString(CultureInfo.InvariantCulture))));

        void ApplyLayout(string layout)
        {
            _viewsGrid.ClearGrouping();
            foreach (var p in (layout ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split('|')))
            {
                var col = _viewsGrid.Columns[p[0]];
                if (col == null) continue;
                col.Visible = bool.Parse(p[1]);
                col.GroupIndex = int.Parse(p[2]);
                col.Width = double.Parse(p[3], CultureInfo.InvariantCulture);
            }
        }

        protected void LookUpEditExtended_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _viewsCombo = sender as LookUpEditExtended;
                LoadViews();
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        protected void CmbView_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SelectedView != null && _viewsGrid != null) ApplyLayout(SelectedView.Layout);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        /// <summary>Saves the grid's layout as a private view named by the text typed in the views box.</summary>
        protected void NewView_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    var nombre = _viewsCombo?.Text?.Trim();
                    if (string.IsNullOrEmpty(nombre) || SelectedView?.Nombre == nombre)
                        throw new BusinessException(Messages.Validation_Empty);
                    var view = new CasoUsoGridView { Caso = ViewsCaso, Nombre = nombre, Layout = CaptureLayout(), IDUsuario = App.SessionManager?.Usuario?.ID };
                    Facade.SaveCasoUsoGridView(view);
                    LoadViews();
                    _viewsCombo.SelectedItem = ((System.Collections.IEnumerable)_viewsCombo.ItemsSource).Cast<CasoUsoGridView>().FirstOrDefault(x => x.ID == view.ID);
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        protected void BRemoveView_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (SelectedView == null) return;
                using (WaitCursorHelper wait = WaitCursor())
                {
                    Facade.DeleteCasoUsoGridView(SelectedView);
                    LoadViews();
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        protected void BPublicView_ItemClick(object sender, ItemClickEventArgs e) => SetViewPublica(true);
        protected void BPrivateView_ItemClick(object sender, ItemClickEventArgs e) => SetViewPublica(false);

        void SetViewPublica(bool publica)
        {
            try
            {
                if (SelectedView == null) return;
                using (WaitCursorHelper wait = WaitCursor())
                {
                    SelectedView.Publica = publica;
                    SelectedView.Layout = CaptureLayout();
                    Facade.SaveCasoUsoGridView(SelectedView);
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

        // The view items show only on screens that named their grid.
        protected void BNewView_Loaded(object sender, RoutedEventArgs e) => ShowIfViews(sender);
        protected void BRemoveView_Loaded(object sender, RoutedEventArgs e) => ShowIfViews(sender);
        protected void BPublicView_Loaded(object sender, RoutedEventArgs e) => ShowIfViews(sender);
        protected void BPrivateView_Loaded(object sender, RoutedEventArgs e) => ShowIfViews(sender);

        void ShowIfViews(object item)
        {
            if (item is BarItem b) b.IsVisible = _viewsGrid != null;
        }
    }
}
