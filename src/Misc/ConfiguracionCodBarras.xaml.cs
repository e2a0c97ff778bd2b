/*
 * A WPF editing screen for the barcode layout of a management unit, with one layout per company
 * picked in CmbEmpresa. Picking a company reloads everything through LoadData(true), which fetches
 * or creates the configuration held in Actual; an empty layout is seeded with default items. The
 * palette in Items is dragged onto ListContainer to append items, and buttons remove or reorder
 * them by renumbering Posicion. Digit fields retune their integer validation ranges and keep
 * TotalDigitos in sync, while separator fields accept only symbol characters. DoSave sends Actual
 * to ServerFacade; _LastSelectedIndex and _ChangedIndex let a declined company change be undone.
 */
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Util;
using IPoint.Commons.UI.ValidationRules;
using IPoint.Commons.Utils;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;
using BeldeVik.Properties;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using IPoint.Commons.Interfaces;
using System.Linq;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.Properties;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for ConfiguracionCodBarras.xaml
    /// </summary>
    public partial class ConfiguracionCodBarras : CasoUso
    {
        #region Programador
        /// <summary>
        /// LoadData replaces this with a freshly loaded instance fetched by the same ID, so later
        /// reads see current data such as UsaTalles.
        /// </summary>
        public UnidadGestion UnidadGestion { get; set; }
        public Empresa Empresa { get; set; }
        /// <summary>
        /// The configuration being edited. Every item handler changes it in place, and DoSave
        /// persists it.
        /// </summary>
        public IPoint.Entities.ConfiguracionCodBarras Actual { get; set; }
        public List<Empresa> Empresas { get; set; }
        /// <summary>
        /// Palette of draggable item templates, rebuilt on each LoadData. It has a Talle entry only
        /// when the management unit uses sizes.
        /// </summary>
        public List<ConfigCodBarrasItem> Items { get; set; }
        /// <summary>
        /// Combo index to restore when the user refuses to discard unsaved changes.
        /// </summary>
        private int _LastSelectedIndex;
        /// <summary>
        /// Re-entrancy guard that is true only while the handler itself resets the combo index, so
        /// the selection event this raises is ignored.
        /// </summary>
        private bool _ChangedIndex = false;
        private int _TotalDigitos = 0;
        private bool _ChangesNotSaved;

        /// <summary>
        /// Sum of Digitos over every item of Actual, with change notification for the bound total
        /// display.
        /// </summary>
        public int TotalDigitos
        {
            get { return this._TotalDigitos; }
            set { this._TotalDigitos = value; RaisePropertyChanged(this, x => x.TotalDigitos); }
        }

        /// <summary>
        /// Set when default items are seeded without user action, and cleared on save or reload.
        /// </summary>
        public bool ChangesNotSaved
        {
            get { return _ChangesNotSaved; }
            set { _ChangesNotSaved = value; RaisePropertyChanged(this, x => x.ChangesNotSaved); }
        }
        #endregion


        #region Constructores
        /// <summary>
        /// LoadData and DoSave cast Facade to ServerFacade, so any other facade is rejected here up
        /// front. The screen's data is loaded by the selection handler, not by the constructor,
        /// which only selects the first company.
        /// </summary>
        public ConfiguracionCodBarras(IIPointApp app, UnidadGestion unidadGestion)
            : base(app)
        {
            if (!(this.Facade is ServerFacade))
                throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
            this.UnidadGestion = unidadGestion;
            this.Empresas = CommonFacade.GetAllEmpresas(null);
            InitializeComponent();
            CmbEmpresa.SelectedIndex = 0;
        }
        #endregion

        #region Exposición
        protected override Visual ModificationControlContainer
        {
            get { return this.ListContainer; }
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return this.ContentTitle; }
        }
        #endregion

        #region Acceso a datos


        /// <summary>
        /// Saves Actual and, when the save does not come from closing, closes the window itself.
        /// Unsaved state is cleared afterwards, and true is always returned.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            (this.Facade as ServerFacade).SaveConfiguracionCodBarras(Actual);

            if(!closing)
                this.Close(wait);

            ChangesNotSaved = false;
            return true;
        }

        /// <summary>
        /// Runs when the company selection changes. With nothing modified, or after the user
        /// confirms discarding changes, it reloads the data and the layout of the newly selected
        /// company. Otherwise it puts the previous index back.
        /// </summary>
        private void ComboBoxEdit_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (!_ChangedIndex)
                    {
                        // IsModified is checked first, so the confirmation dialog only appears
                        // when there are edits to lose.
                        if (!IsModified || MessageHandler.ShowConfirmationMessage(this.ContainerWindow, Labels.ConfigCodBarras_ContinueWithoutSaveChanges, wait))
                        {
                            this.IsModified = false;
                            ChangesNotSaved = false;
                            this.LoadData(true);
                            // Tracking starts after the load, so the loaded state is the baseline
                            // and only later edits count as changes.
                            this.Actual.StartNulleableTracking();
                            this.Actual.Items.StartCollectionTrackings();
                            // A new or empty layout gets Calidad, then CodigoProducto, then Talle
                            // if sizes are used. Each AddItem appends, giving positions 1, 2 and
                            // 3. Talle is looked up only when UsaTalles is true, matching the
                            // palette, so First() finds it.
                            if (!Actual.Items.Any())
                            {
                                this.AddItem(this.Items.Where(x => x.Tipo == TipoItemCodigo.Calidad).First(), wait);
                                this.AddItem(this.Items.Where(x => x.Tipo == TipoItemCodigo.CodigoProducto).First(), wait);
                                if (UnidadGestion.UsaTalles)
                                    this.AddItem(this.Items.Where(x => x.Tipo == TipoItemCodigo.Talle).First(), wait);
                                ChangesNotSaved = true;
                                // Called again because the call inside LoadData ran before these
                                // seeded items existed.
                                ObtainValueToThenSetCaracterSeparadorInputEnabled();
                            }
                            RaisePropertyChanged(this, x => x.Actual);
                            RecaulculateTotalDigitos();
                            _LastSelectedIndex = CmbEmpresa.SelectedIndex;
                        }
                        else
                        {
                            try
                            {
                                // Raise the guard before resetting the index. The finally block
                                // lowers it even if the reset throws, so later selections are not
                                // ignored.
                                _ChangedIndex = true;
                                CmbEmpresa.SelectedIndex = _LastSelectedIndex;
                            }
                            finally
                            {
                                _ChangedIndex = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Only drops onto ListContainer that carry a palette item are handled. AddItem itself
        /// rejects duplicates with a message.
        /// </summary>
        private void DragDropHelper_ItemDropped(object sender, DragDropEventArgs e)
        {
            try
            {
                if (e.DropTarget.Equals(this.ListContainer))
                {
                    using (WaitCursorHelper wait = WaitCursor())
                    {
                        if (e.Content is ConfigCodBarrasItem)
                        {
                            this.AddItem((ConfigCodBarrasItem)e.Content, wait);
                            SetModified(this.ItemsContainerControl);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Items after the removed one shift down by one, so positions stay contiguous. Example:
        /// removing position 2 of 4 turns positions 3 and 4 into 2 and 3. The total is then
        /// recomputed from the remaining items.
        /// </summary>
        private void RemoveItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ConfiguracionCodBarrasItem item = (sender as Button).Tag as ConfiguracionCodBarrasItem;
                foreach (var var in Actual.OrderedItems)
                {
                    if (var.Posicion > item.Posicion)
                        var.Posicion--;
                }
                this.Actual.RemoveItem(item);
                RecaulculateTotalDigitos();
                SetModified(this.ItemsContainerControl);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Swaps the item with its left neighbour by position. Example: an item at 3 goes to 2, and
        /// the item at 2 goes to 3. Nothing happens when the item is already first in OrderedItems.
        /// </summary>
        private void MoveLeft_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var item = (sender as Button).Tag as ConfiguracionCodBarrasItem;
                int currentIndex = this.Actual.OrderedItems.IndexOf(item);
                if (currentIndex > 0)
                {
                    var previousItem = this.Actual.Items.Where(x => x.Posicion == item.Posicion - 1).FirstOrDefault();
                    if (previousItem != null)
                        previousItem.Posicion++;
                    item.Posicion--;
                    // Lets Actual react to the changed positions after both Posicion values have
                    // been updated.
                    this.Actual.ItemMoved();
                    SetModified(this.ItemsContainerControl);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Mirror of MoveLeft. The item trades places with the one at Posicion + 1, unless it is
        /// already last.
        /// </summary>
        private void MoveRight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var item = (sender as Button).Tag as ConfiguracionCodBarrasItem;
                int currentIndex = this.Actual.OrderedItems.IndexOf(item);
                if (currentIndex < this.Actual.OrderedItems.Count - 1)
                {
                    var nextItem = this.Actual.Items.Where(x => x.Posicion == item.Posicion + 1).FirstOrDefault();
                    if (nextItem != null)
                        nextItem.Posicion--;
                    item.Posicion++;
                    this.Actual.ItemMoved();
                    SetModified(this.ItemsContainerControl);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Sets the digit count's valid range to 1 through max minus start plus one. The max comes
        /// from the field's Tag, and the start comes from the sibling txtDigitosDesde in the same
        /// Grid. Example: Tag 8 and start 3 allow 1 to 6 digits. A non-numeric start makes
        /// int.Parse throw, which the catch block reports.
        /// </summary>
        private void TextDigitos_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextEdit textDigitos = e.Source as TextEdit;
                Grid grid = textDigitos.Parent as Grid;
                TextEdit textDesde = grid.FindName("txtDigitosDesde") as TextEdit;
                // Takes the first validation rule on the EditValue binding and assumes it is an
                // IntegerValidationRule.
                IntegerValidationRule rule = ((sender as TextEdit).GetBindingExpression(TextEdit.EditValueProperty).ParentBinding.ValidationRules[0] as IntegerValidationRule);
                int max = (int)(sender as TextEdit).Tag;
                rule.Minimum = 1;
                rule.Maximum = (max - int.Parse(textDesde.Text)) + 1;
                RecaulculateTotalDigitos();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// A start position may be anything from 1 up to the item's maximum length, held in the
        /// field's Tag.
        /// </summary>
        private void TextDigitosDesde_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                IntegerValidationRule rule = ((sender as TextEdit).GetBindingExpression(TextEdit.EditValueProperty).ParentBinding.ValidationRules[0] as IntegerValidationRule);
                int max = (int)(sender as TextEdit).Tag;
                rule.Minimum = 1;
                rule.Maximum = max;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// After the start position changes, the sibling digit field's range is recomputed and the
        /// field is validated again.
        /// </summary>
        private void txtDigitosDesde_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            try
            {
                TextEdit textDesde = e.Source as TextEdit;
                Grid grid = textDesde.Parent as Grid;
                TextEdit textDigitos = grid.FindName("txtDigitos") as TextEdit;
                if (textDigitos != null)
                {
                    TextDigitos_GotFocus(textDigitos, e);
                    textDigitos.DoValidate();
                    // Setting the text to "0" and back gives the control a value change, so the
                    // current value is checked again against the new range.
                    string oldVal = textDigitos.Text;
                    textDigitos.Text = "0";
                    textDigitos.Text = oldVal;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
		
		/// <summary>
		/// Keeps TotalDigitos current while digit counts are edited.
		/// </summary>
		private void TextDigitos_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            try
            {
                RecaulculateTotalDigitos();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Métodos

        /// <summary>
        /// Disposes the previous QueryHelper and creates a new one, which every fetch below shares.
        /// It rebuilds the company list, the management unit and the palette. It loads Actual only
        /// when setActual is true, for the currently selected Empresa.
        /// </summary>
        private void LoadData(bool setActual = false)
        {
            if(this._QueryHelper != null)
                this._QueryHelper.Dispose();

            this._QueryHelper = new QueryHelper();

            Empresas = CommonFacade.GetAllEmpresas(this._QueryHelper);
            this.RaisePropertyChanged(this, X => X.Empresas);
            var UG = this.Facade.GetAllObject<UnidadGestion>(this._QueryHelper, true, item => item.EstructurasUnidadesGestion[0].Categoria);
            UnidadGestion = Facade.GetObjectByID<UnidadGestion>(this.UnidadGestion.ID, this._QueryHelper);
            this.RaisePropertyChanged(this, x => x.UnidadGestion);
            this.Items = new List<ConfigCodBarrasItem>();
            var categorias = (this.Facade as ServerFacade).GetAllFstLevelCategorias(this._QueryHelper);
            // A single palette entry built from the first-level product categories. ContainsItem
            // tells category items apart by IDCategoriaProducto.
            ConfigCodBarrasItem itemCategoria = new ConfigCodBarrasItem(categorias, UnidadGestion);
            ConfigCodBarrasItem itemNumero = new ConfigCodBarrasItem(TipoItemCodigo.Calidad, EntitiesFields.Property_Calidad);
            ConfigCodBarrasItem itemCodigoProducto = new ConfigCodBarrasItem(TipoItemCodigo.CodigoProducto, EntitiesFields.Property_CodigoProducto);
            ConfigCodBarrasItem itemTalle = new ConfigCodBarrasItem(TipoItemCodigo.Talle, EntitiesFields.Property_Talle);
            ConfigCodBarrasItem itemTemporada = new ConfigCodBarrasItem(TipoItemCodigo.Temporada, EntitiesFields.Entity_Temporada);
            Items.Add(itemCategoria);
            Items.Add(itemNumero);
            Items.Add(itemCodigoProducto);
            if (UnidadGestion.UsaTalles)
                Items.Add(itemTalle);
            Items.Add(itemTemporada);
            this.RaisePropertyChanged(this, x => x.Items);
            // The drag helper is cleared before this screen's drop handler is attached again on
            // each reload.
            DragDropHelper.ClearHelper();
            DragDropHelper.ItemDropped += this.DragDropHelper_ItemDropped;
            if (setActual)
                Actual = (this.Facade as ServerFacade).GetOrCreateConfiguracionCodBarras(IDsHelper.GetEntityID(Empresa), IDsHelper.GetEntityID(UnidadGestion), false, _QueryHelper);
            
            ObtainValueToThenSetCaracterSeparadorInputEnabled();
        }

        /// <summary>
        /// Non-category types may appear at most once in Actual. Categories count as duplicates
        /// only when they match on IDCategoriaProducto, so several categories can coexist. cp is
        /// read only in the category branch.
        /// </summary>
        private bool ContainsItem(TipoItemCodigo tipo, CategoriaProducto cp)
        {
            ConfiguracionCodBarrasItem item = null;
            if (tipo != TipoItemCodigo.Categoria)
                item = Actual.Items.Where(x => x.TipoItemCodigo == tipo).FirstOrDefault();
            else
                item = Actual.Items.Where(x => (x.TipoItemCodigo == tipo) && (x.IDCategoriaProducto == cp.IDCategoriaProducto)).FirstOrDefault();
            return item != null;
        }

        /// <summary>
        /// Rebuilds the total from scratch, unlike AddItem, which adds to it incrementally.
        /// </summary>
        private void RecaulculateTotalDigitos()
        {
            this.TotalDigitos = 0;
            foreach (var ID in this.Actual.Items)
                this.TotalDigitos += ID.Digitos;
        }

        /// <summary>
        /// Duplicates are refused with an error message. New items always go to the end (Posicion =
        /// current count + 1) and start with the full MaxLargo digits, which is then added to
        /// TotalDigitos.
        /// </summary>
        private void AddItem(ConfigCodBarrasItem item, WaitCursorHelper wait)
        {
            if (this.ContainsItem(item.Tipo, item.Categoria))
            {
                MessageHandler.ShowErrorMessage(this.ContainerWindow, Labels.ConfigCodBarras_ItemAlreadyAdded, wait);
            }
            else
            {

                ConfiguracionCodBarrasItem codBarrasItem = null;
                switch (item.Tipo)
                {
                    case TipoItemCodigo.Categoria:
                        codBarrasItem = new ConfiguracionCodBarrasItem() { TipoItemCodigo = TipoItemCodigo.Categoria, Categoria = item.Categoria };
                        break;
                    case TipoItemCodigo.Talle:
                        codBarrasItem = new ConfiguracionCodBarrasItem() { TipoItemCodigo = TipoItemCodigo.Talle };
                        break;
                    case TipoItemCodigo.Calidad:
                        codBarrasItem = new ConfiguracionCodBarrasItem() { TipoItemCodigo = TipoItemCodigo.Calidad };
                        break;
                    case TipoItemCodigo.CodigoProducto:
                        codBarrasItem = new ConfiguracionCodBarrasItem() { TipoItemCodigo = TipoItemCodigo.CodigoProducto };
                        break;
                    case TipoItemCodigo.Temporada:
                        codBarrasItem = new ConfiguracionCodBarrasItem() { TipoItemCodigo = TipoItemCodigo.Temporada };
                        break;
                }
                codBarrasItem.Posicion = Actual.OrderedItems.Count + 1;
                Actual.AddItem(codBarrasItem);
                // Digitos is set only after the item has been added to Actual.
                codBarrasItem.Digitos = codBarrasItem.MaxLargo;
                TotalDigitos += codBarrasItem.Digitos;
            }
        }

        /// <summary>
        /// Edits whose EditValue is null are ignored. Any other value is validated, then either
        /// stored or cleared.
        /// </summary>
        private void TextEdit_CaracterSeparadorEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            TextEdit textEdit = sender as TextEdit;
            if (textEdit != null && textEdit.EditValue != null)
            {
                string newValue = textEdit.EditValue.ToString();
                this.HandleCaracterSeparadorInput(textEdit, newValue);
            }
        }

        private void HandleCaracterSeparadorInput(TextEdit textEdit, string input)
        {
            if (this.IsValidCaracterSeparador(input))
            {
                this.UpdateConfiguracionCodBarrasItem(textEdit, input);
            }
            else
            {
                this.ClearCaracterSeparadorTextEdit(textEdit);
            }
        }

        /// <summary>
        /// Only the first character is examined. Example: "-" and "-A" pass, while "A", "5", " "
        /// and the empty string fail.
        /// </summary>
        private bool IsValidCaracterSeparador(string input)
        {
            return input.Length > 0 && !Char.IsLetterOrDigit(input[0]) && !Char.IsWhiteSpace(input[0]);
        }


        /// <summary>
        /// Invalid separator input is wiped out rather than kept.
        /// </summary>
        private void ClearCaracterSeparadorTextEdit(TextEdit textEdit)
        {
            textEdit.EditValue = string.Empty;
        }

        /// <summary>
        /// The field's Tag carries the ConfiguracionCodBarrasItem the separator belongs to.
        /// </summary>
        private void UpdateConfiguracionCodBarrasItem(TextEdit textEdit, string input)
        {
            try
            {
                var item = textEdit.Tag as ConfiguracionCodBarrasItem;
                item.Separador = input;
                SetModified(this.ItemsContainerControl);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Reads the PERMITIR_SEPARADOR_DE_CODIGOS_BARRA setting. When it parses as a boolean and
        /// Actual has items, every item's separator input is enabled or disabled to match. A
        /// missing or unparsable value, or no Actual yet, leaves the items unchanged.
        /// </summary>
        private void ObtainValueToThenSetCaracterSeparadorInputEnabled()
        {
            var configurationCusThentPermitirCaracterSeparador = this.Facade.GetConfigurationDBValue("PERMITIR_SEPARADOR_DE_CODIGOS_BARRA");

            bool isEnabled;
            if (!string.IsNullOrEmpty(configurationCusThentPermitirCaracterSeparador) &&
                bool.TryParse(configurationCusThentPermitirCaracterSeparador, out isEnabled) &&
                Actual?.OrderedItems != null)
            {
                foreach (var configCodBarrasItem in Actual.OrderedItems)
                {
                    configCodBarrasItem.IsSeparadorEnabled = isEnabled;
                }
            }
        }
        #endregion

    }
}
