/*
 * A WPF screen that edits configuration parameter values for the commercial group and for the
 * entities chosen in a tree. The constructor loads every existing ParametroInst into Inserted,
 * then CreateLayoutControl builds one collapsible group per category, with one editor and two
 * buttons per parameter. Each tree selection sets EntidadSistema and TipoEntidad, and
 * UpdateLayoutControl then reloads every editor and shows or hides the buttons. Editor changes and
 * Redefinir add or change instances in Inserted, and Heredar moves an instance from Inserted to
 * Deleted. DoSave sends both lists in one server call, and the SettingValues flag keeps values
 * written by the code from counting as user edits.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using BeldeVik.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace BeldeVik.Misc
{
    public partial class ConfigParametros : CasoUso
    {
        /// <summary>
        /// Holds only the commercial group loaded in the constructor; the Tree's Loaded handler
        /// selects its first item.
        /// </summary>
        public ObservableCollection<GrupoComercial> ListGC { get; set; }

        /// <summary>
        /// Every parameter definition, sorted by Categoria and then Nombre, with ValoresPosibles
        /// and Instanciaciones loaded and change tracking started on both levels.
        /// </summary>
        private List<Parametro> Parametros;

        /// <summary>
        /// True only while UpdateLayoutControl writes EditValue into the editors;
        /// Control_EditValueChanged and SetModified return early while it is set, so a refresh
        /// creates no instances and does not mark the screen modified.
        /// </summary>
        private bool SettingValues;

        /// <summary>
        /// Starts with every instance loaded from the facade and gains those created by edits and
        /// Redefinir; it is passed to SaveParametroInstList together with Deleted.
        /// </summary>
        private List<ParametroInst> Inserted;
        /// <summary>
        /// Instances removed by Heredar, which also takes each one out of Inserted, so the two
        /// lists do not share an instance after that handler.
        /// </summary>
        private List<ParametroInst> Deleted;

        private GrupoComercial GC;

        /// <summary>
        /// The entity selected in the tree, first the commercial group; its ID goes into every new
        /// ParametroInst.
        /// </summary>
        private ISTEntity EntidadSistema;

        /// <summary>
        /// Kind of EntidadSistema; when it equals GrupoComercial, editors are always enabled and
        /// neither button is shown.
        /// </summary>
        private Entidad TipoEntidad;

        /// <summary>
        /// When true, UpdateLayoutControl shows only items whose Heredar button is visible, meaning
        /// items with their own value on a non-group entity.
        /// </summary>
        public bool SoloRedefinidos { get; set; }

        public ConfigParametros(IIPointApp app) : base(app)
        {
            // DoSave casts Facade with 'as', so rejecting any other facade here keeps that cast
            // from giving null at save time.
            if (!(Facade is ServerFacade))
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            Deleted = new List<ParametroInst>();
            // Loaded and tracked before CreateLayoutControl, which calls AcceptChanges on these
            // instances so their loaded state counts as unchanged.
            Inserted = Facade.GetAllObject<ParametroInst>(_QueryHelper, true);
            Inserted.StartCollectionTrackings();
            GC = ServerFacade.GetCompleteGrupoComercial(true, _QueryHelper);
            ListGC = new ObservableCollection<GrupoComercial>();
            ListGC.Add(GC);

            // The group is the first selection, so the first refresh shows the group's own values
            // with every editor enabled.
            EntidadSistema = GC;
            TipoEntidad = Entidad.GrupoComercial;

            // Must run before CreateLayoutControl, which adds children to LCParametros.
            InitializeComponent();

            CreateLayoutControl();

            // Selection waits for Loaded because before that the tree has not generated containers
            // for its items.
            Tree.Loaded += (a, b) =>
            {
                TreeViewHelper.SelectItem(Tree, ListGC.FirstOrDefault());
            };

            // Every category group, including the Otros group added last, starts collapsed.
            LCParametros.Children.OfType<LayoutGroup>().ToList().ForEach(x => x.IsCollapsed = true);
        }

        /// <summary>
        /// Saves both lists in one call; when the call is not already part of closing, the window
        /// is closed here before the base save logic runs.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            (Facade as ServerFacade).SaveParametroInstList(Inserted, Deleted);

            if (!closing)
                Close(wait);

            return base.DoSave(closing, wait);
        }

        public override System.Windows.FrameworkElement ContentTitleElement => this.ContentTitle;

        /// <summary>
        /// Ignores change notices caused by UpdateLayoutControl writing values, so only user edits
        /// enable saving.
        /// </summary>
        public override void SetModified(FrameworkElement sender)
        {
            if (SettingValues)
                return;

            base.SetModified(sender);
        }

        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Returns when the layout is not available or the selection was cleared, and the
                // previous entity stays in use.
                if (LCParametros == null || e.NewValue == null)
                    return;

                EntidadSistema = e.NewValue as ISTEntity;

                // TipoEntidad is recalculated only when the selected item is an ISTEntity;
                // otherwise the previous kind is kept.
                if (EntidadSistema != null)
                    TipoEntidad = ManagerHelper.EstructuraToEntidad(EntidadSistema);

                UpdateLayoutControl();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Control_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            try
            {
                if (SettingValues)
                    return;

                // Asks for this entity's own instance without falling back to inherited values, so
                // a first edit on a child entity creates a separate instance instead of changing
                // the parent's.
                using (WaitCursor())
                {
                    var control = sender as DevExpress.Xpf.Editors.BaseEdit;
                    var param = control.Tag as Parametro;
                    var inst = Facade.GetValorParametro(param, EntidadSistema, false);
                    if (inst == null)
                    {
                        inst = new ParametroInst(TipoEntidad, EntidadSistema.ID, param);
                        Inserted.Add(inst);
                    }

                    // An instance found here is changed in place; only new instances are added to
                    // Inserted.
                    inst.ValorGenerico = e.NewValue;

                    SetModified(sender as FrameworkElement);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnRedefinir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    var b = sender as System.Windows.Controls.Button;

                    var param = b.Tag as IPoint.Entities.Parametro;
                    var layout = (b.Parent as DockPanel).Parent as LayoutItem;

                    // Creates an instance with no value for the selected entity and adds it to
                    // Inserted; the refresh then shows the item with its own value.
                    var inst = new ParametroInst(TipoEntidad, EntidadSistema.ID, param);
                    Inserted.Add(inst);

                    UpdateLayoutControl();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnHeredar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    var b = sender as System.Windows.Controls.Button;

                    var param = b.Tag as IPoint.Entities.Parametro;
                    var layout = (b.Parent as DockPanel).Parent as LayoutItem;

                    // Only the entity's own instance is looked up; with none there is nothing to
                    // drop, and the handler returns before refreshing.
                    var inst = Facade.GetValorParametro(param, EntidadSistema, false);
                    if (inst == null)
                        return;

                    Inserted.Remove(inst);
                    Deleted.Add(inst);

                    // Removing the instance from the parameter's instance list lets the refresh's
                    // lookup with inheritance fall back to the inherited value.
                    param.Instanciaciones.RemoveWithDelete(inst);

                    UpdateLayoutControl();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ChkSeeOnlyChanges_Click(object sender, RoutedEventArgs e)
        {
            // Runs the refresh again so that a change to SoloRedefinidos takes effect on item
            // visibility.
            UpdateLayoutControl();
        }

        private void CreateLayoutControl()
        {
            // Loads the definitions together with their possible values and instances, because the
            // LOV combos and the value lookups in the refresh read them.
            Parametros = Facade.GetAllEmptyObject<Parametro>(_QueryHelper, true
                , x => x.ValoresPosibles
                , x => x.Instanciaciones)
                .OrderBy(x => x.Categoria)
                .ThenBy(x => x.Nombre).ToList();

            Parametros.StartCollectionTrackings();
            Parametros.ForEach(x => x.Instanciaciones.StartCollectionTrackings());

            var list = Parametros.GroupBy(x => x.Categoria).OrderBy(x => x.Key).ToList();

            // Marks the loaded instances as unchanged once the parameters are loaded.
            Inserted.ForEach(x => x.AcceptChanges());

            LayoutGroup lgOthers = null;

            foreach (var cat in list)
            {
                var lCat = new LayoutGroup() { IsCollapsible = true, Orientation = Orientation.Vertical, Header = cat.Key, View = LayoutGroupView.GroupBox };
                // The Otros group is kept aside and added after the loop, so it appears last
                // whatever its place in the sorted keys.
                if (cat.Key == "Otros")
                    lgOthers = lCat;
                else
                    LCParametros.Children.Add(lCat);


                foreach (var param in cat.OrderBy(x => x.Nombre).ToList())
                {
                    var l = new LayoutItem() { Label = param.Nombre, ToolTip = param.Descripcion };
                    lCat.Children.Add(l);

                    DevExpress.Xpf.Editors.BaseEdit control = null;

                    // Picks the editor type from TipoParametro; a kind with no case here leaves
                    // control null, and the item then shows only its label.
                    switch (param.TipoParametro)
                    {
                        case TipoParametro.Logico:
                            var chk = new DevExpress.Xpf.Editors.CheckEdit();
                            chk.Style = Application.Current.Resources["campoChkBoxDX"] as Style;
                            control = chk;
                            break;
                        case TipoParametro.Decimal:
                            var txtDecimal = new DevExpress.Xpf.Editors.TextEdit();
                            txtDecimal.MaskType = DevExpress.Xpf.Editors.MaskType.Numeric;
                            txtDecimal.Mask = Application.Current.Resources["MaskDecimalTwoDecimals"] as string;
                            txtDecimal.Style = Application.Current.Resources["CampoTextoDX"] as Style;
                            // The large MaxWidth and the zero MinWidth replace any width limits
                            // from the shared style, here and for the other editors.
                            txtDecimal.MaxWidth = 9999;
                            txtDecimal.MinWidth = 0;
                            txtDecimal.AllowSpinOnMouseWheel = false;
                            control = txtDecimal;
                            break;
                        case TipoParametro.Entero:
                            var spin = new DevExpress.Xpf.Editors.SpinEdit();
                            spin.Style = Application.Current.Resources["CampoSpinDX"] as Style;
                            spin.MaxWidth = 9999;
                            spin.MinWidth = 0;
                            spin.AllowSpinOnMouseWheel = false;
                            control = spin;
                            break;
                        case TipoParametro.Entidad:
                            // Runs the parameter's own SQL query; the result must have an ID
                            // column holding long values and a TEXT column holding strings, which
                            // ConvertToParametroValorEntidad reads.
                            var data = Facade.ExecuteConsulta(new ConsultaSQL() { Query = param.Query }, null);
                            var valores = ConvertToParametroValorEntidad(data);
                            var cmboEnt = new ComboBoxEdit();
                            cmboEnt.ItemsSource = valores;
                            cmboEnt.Style = Application.Current.Resources["CampoComboDX"] as Style;
                            cmboEnt.MaxWidth = 9999;
                            cmboEnt.MinWidth = 0;
                            // With ValueMember set to ID, EditValue is the row's ID, which is the
                            // same form the refresh writes back through GetIDEntidad.
                            cmboEnt.ValueMember = "ID";
                            cmboEnt.DisplayMember = "Text";
                            cmboEnt.AllowSpinOnMouseWheel = false;
                            cmboEnt.NullValueButtonPlacement = EditorPlacement.EditBox;
                            control = cmboEnt;
                            break;
                        case TipoParametro.LOV:
                            var cmbo = new ComboBoxEdit();
                            // Items are sorted by Valor, and no ValueMember or DisplayMember is
                            // set for these combos.
                            cmbo.ItemsSource = param.ValoresPosibles.OrderBy(x => x.Valor).ToList();
                            cmbo.Style = Application.Current.Resources["CampoComboDX"] as Style;
                            cmbo.MaxWidth = 9999;
                            cmbo.MinWidth = 0;
                            cmbo.AllowSpinOnMouseWheel = false;
                            control = cmbo;
                            break;
                        case TipoParametro.Texto:
                            var txt = new DevExpress.Xpf.Editors.TextEdit();
                            txt.Style = Application.Current.Resources["CampoTextoDX"] as Style;
                            txt.MaxWidth = 9999;
                            txt.MinWidth = 0;
                            txt.AllowSpinOnMouseWheel = false;
                            control = txt;
                            break;
                        case TipoParametro.Memo:
                            var txtMemo = new DevExpress.Xpf.Editors.TextEdit();
                            txtMemo.Style = Application.Current.Resources["CampoTextoDX"] as Style;
                            txtMemo.MaxWidth = 9999;
                            txtMemo.MinWidth = 0;
                            txtMemo.AllowSpinOnMouseWheel = false;
                            txtMemo.AcceptsReturn = true;
                            txtMemo.TextWrapping = TextWrapping.Wrap;
                            control = txtMemo;
                            break;
                        case TipoParametro.Fecha:
                            var date = new DevExpress.Xpf.Editors.DateEdit();
                            date.Style = Application.Current.Resources["CampoFechaDX"] as Style;
                            date.MaxWidth = 9999;
                            date.MinWidth = 0;
                            date.AllowSpinOnMouseWheel = false;
                            control = date;
                            break;
                    }

                    if (control != null)
                    {
                        // The Tag carries the Parametro, which the handlers and the refresh read
                        // back.
                        control.Tag = param;
                        control.EditValueChanged += Control_EditValueChanged;

                        var dockPanel = new DockPanel();
                        var button = new System.Windows.Controls.Button()
                        {
                            Content = new TextBlock()
                            {
                                Text = "Redefinir",
                                Foreground = Brushes.Red
                            },
                            Width = 68,
                            Tag = param
                        };
                        button.Click += BtnRedefinir_Click;

                        var buttonHeredar = new System.Windows.Controls.Button()
                        {
                            Content = new TextBlock()
                            {
                                Text = "Heredar",
                                Foreground = Brushes.Green
                            },
                            Width = 68,
                            Tag = param,
                            Background = Brushes.LightSeaGreen
                        };
                        buttonHeredar.Click += BtnHeredar_Click;

                        // The child order is fixed: Redefinir at index 0, Heredar at 1 and the
                        // editor at 2, and UpdateLayoutControl reads them by these indexes, so
                        // changing the order breaks the refresh.
                        dockPanel.Children.Add(button);
                        dockPanel.Children.Add(buttonHeredar);
                        dockPanel.Children.Add(control);

                        // Both buttons dock to the right: Redefinir is docked first and so takes
                        // the rightmost place, and the last child, the editor, fills the remaining
                        // width.
                        DockPanel.SetDock(button, Dock.Right);
                        DockPanel.SetDock(buttonHeredar, Dock.Right);

                        l.Content = dockPanel;

                    }
                }
            }

            //los campos de otros al final
            if (lgOthers != null)
                LCParametros.Children.Add(lgOthers);
        }

        private List<ParametroValorEntidad> ConvertToParametroValorEntidad(DataTable data)
        {
            // Each row becomes one item, so a row with ID 5 and TEXT "A" gives ID 5 and Text "A";
            // a DBNull or a value of another type makes the cast throw.
            var list = new List<ParametroValorEntidad>(data.Rows.Count);
            foreach (var row in data.AsEnumerable())
            {
                list.Add(new ParametroValorEntidad
                {
                    ID = (long)row["ID"],
                    Text = (string)row["TEXT"]
                });
            }

            return list;
        }

        private void UpdateLayoutControl()
        {
            // An empty filter is contained in every label, so with no search text every item is
            // refreshed.
            var filter = TxtBusquedaParam.EditValue?.ToString() ?? "";
            foreach (var group in LCParametros.Children.OfType<LayoutGroup>())
            {
                foreach (var layoutItem in group.Children.OfType<LayoutItem>())
                {
                    if (layoutItem.ActualLabel.ToString().ToUpper().Contains(filter.ToUpper()))
                    {
                        var dockPanel = layoutItem.Content as DockPanel;
                        var control = dockPanel.Children[2] as DevExpress.Xpf.Editors.BaseEdit;
                        var button = dockPanel.Children[0] as System.Windows.Controls.Button;
                        var buttonHeredar = dockPanel.Children[1] as System.Windows.Controls.Button;
                        if (control != null)
                        {
                            var param = control.Tag as Parametro;

                            // This lookup falls back to inherited values, so inst may belong to a
                            // parent entity.
                            var inst = Facade.GetValorParametro(param, EntidadSistema, true);

                            // For a child entity that inherits from the group, inst.Entidad is
                            // GrupoComercial and differs from TipoEntidad, so the editor is
                            // disabled, Redefinir is shown and Heredar is hidden. When the child
                            // has its own value, the editor is enabled and only Heredar is shown.
                            // For the group itself, the editor is enabled and both buttons are
                            // hidden.
                            var visible = inst != null && inst.Entidad == TipoEntidad;
                            control.IsEnabled = visible || TipoEntidad == Entidad.GrupoComercial;
                            button.Visibility = visible || TipoEntidad == Entidad.GrupoComercial ? Visibility.Collapsed : Visibility.Visible;
                            buttonHeredar.Visibility = visible && TipoEntidad != Entidad.GrupoComercial ? Visibility.Visible : Visibility.Collapsed;
                            // With SoloRedefinidos set, an item stays visible only where Heredar
                            // is shown.
                            layoutItem.Visibility = SoloRedefinidos ? buttonHeredar.Visibility : Visibility.Visible;

                            try
                            {
                                // Set before any write so the EditValueChanged handler ignores
                                // these values; finally clears it even if a getter throws.
                                SettingValues = true;

                                // With no instance anywhere in the chain, the editor is cleared.
                                if (inst == null)
                                    control.EditValue = null;
                                else
                                {
                                    switch (param.TipoParametro)
                                    {
                                        case TipoParametro.Logico:
                                            control.EditValue = inst.GetBoolean();
                                            break;
                                        case TipoParametro.Decimal:
                                            control.EditValue = inst.GetDecimal();
                                            break;
                                        case TipoParametro.Entero:
                                            control.EditValue = inst.GetInt();
                                            break;
                                        case TipoParametro.Entidad:
                                            control.EditValue = inst.GetIDEntidad();
                                            break;
                                        case TipoParametro.LOV:
                                            control.EditValue = inst.GetLOV();
                                            break;
                                        case TipoParametro.Texto:
                                            control.EditValue = inst.GetString();
                                            break;
                                        case TipoParametro.Memo:
                                            control.EditValue = inst.GetString();
                                            break;
                                        case TipoParametro.Fecha:
                                            control.EditValue = inst.GetDate();
                                            break;
                                    }
                                }
                            }
                            finally
                            {
                                SettingValues = false;
                            }
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(filter) && !layoutItem.ActualLabel.ToString().StartsWith(filter))
                        layoutItem.Visibility = Visibility.Collapsed;
                }

                // A category with no visible items is hidden as a whole.
                var list = group.GetVisibleChildren().Where(x => x.Visibility == Visibility.Visible).ToList();

                group.Visibility = list.Count == 0 ? Visibility.Collapsed : Visibility.Visible;

                // While the filter is non-empty, groups with matches expand and the others
                // collapse; with an empty filter, collapse state is left as it is.
                if (filter.Length > 0)
                {
                    group.IsCollapsed = group.Visibility != Visibility.Visible;
                }
            }
        }

        private void TxtBusquedaParam_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Only a null value, not an empty string, collapses every group before the refresh.
            var txt = e.NewValue as string;

            var groups = LCParametros.Children.OfType<LayoutGroup>();

            if (txt == null)
            {
                groups.ToList().ForEach(x => x.IsCollapsed = true);
            }

            UpdateLayoutControl();
        }
    }
}
