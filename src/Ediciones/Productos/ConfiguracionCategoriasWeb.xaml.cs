/*
 * Edits two lists of web attribute definitions, one for products and one for SKUs. Each list is
 * loaded from the facade into its own grid and tied to a false or true flag that the save and
 * update calls reuse. A cell edit records the row's previous WEB and Atributo as its key. Row
 * validation then checks the focused row, sends that old key with the new values to the facade,
 * clears both recorded keys and reloads the grids. The add buttons gather a new definition in a
 * popup instead, and two converters turn the stored attribute and data type texts into editor
 * values and back.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Data;
using DevExpress.Xpf.Carousel;
using DevExpress.Xpf.Editors;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Server.BL;
using System.Globalization;
using IPoint.Commons.BL;
using System.Windows.Markup;

namespace BeldeVik.Ediciones.Productos {
    /// <summary>
    /// Interaction logic for ConfiguracionCategoriasWeb.xaml
    /// </summary>
    public partial class ConfiguracionCategoriasWeb : CasoUso {

        /// <summary>
        /// Uses an `as` cast, so this is null when the application's facade is not a ServerFacade,
        /// and every call below goes through it.
        /// </summary>
        private ServerFacade Facade { get { return ( base.Facade as ServerFacade ); } }
        /// <summary>
        /// Key of the product row as it was before its edit, filled by the cell handler and used as
        /// the old pair in the update; it is replaced by a fresh empty instance after each
        /// validation or cancel.
        /// </summary>
        ProductWebAtributesOldValues OldProductWebAtributes { get; set; }
        /// <summary>
        /// Same role as the product record, for the SKU grid.
        /// </summary>
        SKUWebAtributesOldValues OldSKUWebAtributes { get; set; }

        /// <summary>
        /// Display names for the data type editor, with index 0 being "ComboBox 1";
        /// DataTypeConverter maps stored texts to these indexes.
        /// </summary>
        public ObservableCollection<string> DataTypes { get; set; }
        public DataTable Data { get; set; }

        public ConfiguracionCategoriasWeb ( IIPointApp app ) : base( app ) {
            OldProductWebAtributes = new ProductWebAtributesOldValues();
            OldSKUWebAtributes = new SKUWebAtributesOldValues();

            DataTypes = new ObservableCollection<string>() {
                "ComboBox 1",
                "ComboBox 2",
                "ComboBox 3",
                "ComboBox 4",
                "ComboBox 5",
                "ComboBox 6",
                "ComboBox 7",
                "ComboBox 8",
                "ComboBox 9",
                "ComboBox 10"
            };

            // The grids exist only after InitializeComponent, so their sources are set afterwards:
            // false loads the product list and true the SKU list.
            this.InitializeComponent();
            this.DataGrid.ItemsSource = this.Facade.GetCategoriasWeb( false );
            this.DataGridSKU.ItemsSource = this.Facade.GetCategoriasWeb( true );

            RaisePropertyChanged( "DataTypes" );
        }

        /// <summary>
        /// Runs before row validation and records the row's previous WEB and Atributo for the
        /// Update calls. The field that changed takes its old value from the event, and the other
        /// one is read from the focused row. A value already recorded is kept until the row is
        /// validated or its edit is cancelled.
        /// </summary>
        private void TableView_CellValueChanged( object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e ) {
            try {
                var View = sender as DevExpress.Xpf.Grid.TableView;
                String gridName = View.Grid.Name;

                String oldValue = e.OldValue as String;
                String newValue = e.Value as String;
                String columnName = e.Column.FieldName;

                // Both grids share this handler, so the grid name picks the record to fill; any
                // other grid name leaves both records untouched.
                if ( gridName.Equals( "DataGrid" ) ) {
                    if ( columnName.Equals( "RowData.Row.Atributo" ) ) {
                        OldProductWebAtributes.Atribute = OldProductWebAtributes.Atribute ?? oldValue;
                        OldProductWebAtributes.WebName = OldProductWebAtributes.WebName ?? ( this.DataGrid.GetFocusedRow() as DataRowView )?.Row["WEB"] as string;
                    } else if ( columnName.Equals( "WEB" ) ) {
                        OldProductWebAtributes.WebName = OldProductWebAtributes.WebName ?? oldValue;
                        OldProductWebAtributes.Atribute = OldProductWebAtributes.Atribute ?? ( this.DataGrid.GetFocusedRow() as DataRowView )?.Row["Atributo"] as string;
                    } else {
                        OldProductWebAtributes.WebName = OldProductWebAtributes.WebName ?? ( this.DataGrid.GetFocusedRow() as DataRowView )?.Row["WEB"] as string;
                        OldProductWebAtributes.Atribute = OldProductWebAtributes.Atribute ?? ( this.DataGrid.GetFocusedRow() as DataRowView )?.Row["Atributo"] as string;
                    }
                } else if ( gridName.Equals( "DataGridSKU" ) ) {
                    if ( columnName.Equals( "RowData.Row.Atributo" ) ) {
                        OldSKUWebAtributes.Atribute = OldSKUWebAtributes.Atribute ?? "Atributo_" + oldValue;
                        OldSKUWebAtributes.WebName = OldSKUWebAtributes.WebName ?? ( this.DataGridSKU.GetFocusedRow() as DataRowView )?.Row["WEB"] as string;
                    } else if ( columnName.Equals( "WEB" ) ) {
                        OldSKUWebAtributes.WebName = OldSKUWebAtributes.WebName ?? oldValue;
                        OldSKUWebAtributes.Atribute = OldSKUWebAtributes.Atribute ?? ( this.DataGridSKU.GetFocusedRow() as DataRowView )?.Row["Atributo"] as string;
                    } else {
                        OldSKUWebAtributes.WebName = OldSKUWebAtributes.WebName ?? ( this.DataGridSKU.GetFocusedRow() as DataRowView )?.Row["WEB"] as string;
                        OldSKUWebAtributes.Atribute = OldSKUWebAtributes.Atribute ?? ( this.DataGridSKU.GetFocusedRow() as DataRowView )?.Row["Atributo"] as string;
                    }
                }
            }
            catch ( Exception ex ) {
                ExceptionHandler.HandleException( ex, this );
            }
        }

        /// <summary>
        /// Resets both records whichever grid raised the cancel, so an abandoned edit leaves no old
        /// key behind for the next row.
        /// </summary>
        private void TableView_RowCanceled( object sender, DevExpress.Xpf.Grid.RowEventArgs e ) {
            this.OldProductWebAtributes = new ProductWebAtributesOldValues();
            this.OldSKUWebAtributes = new SKUWebAtributesOldValues();
        }

        private void TableView_InitNewRow( object sender, DevExpress.Xpf.Grid.InitNewRowEventArgs e ) {

        }

        private void TableView_ValidateRow( object sender, DevExpress.Xpf.Grid.GridRowValidationEventArgs e ) {

            var focusedRow = this.DataGrid.GetFocusedRow() as DataRowView;

            // The SKU path runs when the product grid has no focused row or the second tab (index
            // 1) is selected; otherwise the product row is validated.
            if ( focusedRow == null || this.TabControl.SelectedIndex == 1 ) {
                this.ValidateRowSKUDataGrid(e);
            } else {
                this.ValidateRowDataGrid(e);
            }

            
            // Both validation paths catch their own errors, so the records are cleared and the
            // grids' sources replaced with freshly loaded lists even when validation failed.
            this.OldProductWebAtributes = new ProductWebAtributesOldValues();
            this.OldSKUWebAtributes = new SKUWebAtributesOldValues();

            this.SearchBtn_Click(null, null);

        }

        /// <summary>
        /// Validates the focused product row and writes it through UpdateCategoriasWebAtributos
        /// with the recorded old key, passing false for the product list. Any failure, including a
        /// BusinessException from the checks, goes to ExceptionHandler, and no update is made.
        /// </summary>
        private void ValidateRowDataGrid(DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            try
            {
                var row = this.DataGrid.GetFocusedRow() as DataRowView;

                // Each column is read with ToString, so a DBNull cell arrives as an empty string,
                // not null.
                string webName = row.Row["WEB"].ToString();
                string atribute = row.Row["Atributo"].ToString();
                string nombre = row.Row["Nombre"].ToString();
                string tipoDato = row.Row["Tipo_Dato"].ToString();
                string query = row.Row["Query"].ToString();
                if (StringUtils.IsNullOrEmpty(nombre))
                    throw new BusinessException("Debe introducir un nombre de Web", ExceptionType.Information);

                // Drops the first nine characters, the "Atributo_" prefix, so "Atributo_7" gives
                // "7". A value shorter than nine characters makes Substring throw, which the catch
                // reports; a value of exactly nine gives an empty number and the message below.
                string attrNumber = atribute.Substring(9);
                if (StringUtils.IsNullOrEmpty(attrNumber))
                    throw new BusinessException("Debe introducir un número de atributo (1-10)", ExceptionType.Information);

                Int32 attrNum = 0;
                // TryParse rejects non-digits such as "x"; the range check then limits the result
                // to 1-10, so "Atributo_11" fails as well.
                if (!Int32.TryParse(attrNumber, out attrNum))
                    throw new BusinessException("El Atributo debe ser un número del 1 al 10", ExceptionType.Information);

                if (attrNum < 1 || attrNum > 10)
                    throw new BusinessException("El Atributo debe ser un número del 1 al 10", ExceptionType.Information);

                // An empty query is sent as null rather than as an empty string.
                if (StringUtils.IsNullOrEmpty(query))
                    query = null;

                // The editor yields "ComboBox 3", while the form sent to the facade is
                // "ComboBox_3".
                tipoDato = tipoDato.Replace(" ", "_");
                
                // Old key first, then the new key and values; if no cell change was recorded for
                // this row, the old pair is null.
                this.Facade.UpdateCategoriasWebAtributos(this.OldProductWebAtributes.WebName, this.OldProductWebAtributes.Atribute, webName, atribute, nombre, tipoDato, query, false);

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// Same checks as ValidateRowDataGrid, applied to the SKU grid's focused row, using the SKU
        /// record as the old key and passing true to select the SKU list.
        /// </summary>
        private void ValidateRowSKUDataGrid(DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {

            try
            {
                var row = this.DataGridSKU.GetFocusedRow() as DataRowView;

                string webName = row.Row["WEB"].ToString();
                string atribute = row.Row["Atributo"].ToString();
                string nombre = row.Row["Nombre"].ToString();
                string tipoDato = row.Row["Tipo_Dato"].ToString();
                string query = row.Row["Query"].ToString();
                if (StringUtils.IsNullOrEmpty(nombre))
                    throw new BusinessException("Debe introducir un nombre de Web", ExceptionType.Information);

                string attrNumber = atribute.Substring(9);
                if (StringUtils.IsNullOrEmpty(attrNumber))
                    throw new BusinessException("Debe introducir un número de atributo (1-10)", ExceptionType.Information);

                Int32 attrNum = 0;
                if (!Int32.TryParse(attrNumber, out attrNum))
                    throw new BusinessException("El Atributo debe ser un número del 1 al 10", ExceptionType.Information);

                if (attrNum < 1 || attrNum > 10)
                    throw new BusinessException("El Atributo debe ser un número del 1 al 10", ExceptionType.Information);

                if (StringUtils.IsNullOrEmpty(query))
                    query = null;

                tipoDato = tipoDato.Replace(" ", "_");

                this.Facade.UpdateCategoriasWebAtributos(this.OldSKUWebAtributes.WebName, this.OldSKUWebAtributes.Atribute, webName, atribute, nombre, tipoDato, query, true);

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }


        }

        /// <summary>
        /// Asks for a new product attribute in a modal popup: Web, an attribute number from a 1-10
        /// combo, Nombre, and a data type whose choices match DataTypes. On accept, the number 3
        /// becomes "Atributo_3" and the data type "ComboBox_3", and the entry is saved with no
        /// query and the false flag. Both grids are reloaded whether or not the popup was accepted.
        /// </summary>
        private void AddNewProductWebCategory( object sender, RoutedEventArgs e ) {
            try {
                MessageInputPopup popup = new MessageInputPopup("Agregar atributo Web de Producto", null, true, true);
                popup.AddTextField("Web", "Web:", true);

                var attrNumbers = Enumerable.Range(1,10).ToList();
                popup.AddComboField("Atributo", "Atributo:", true, attrNumbers);

                popup.AddTextField("Nombre", "Nombre:", true);

                var dataTypes = attrNumbers.Select( x => $"ComboBox { x }" ).ToList();
                popup.AddComboField( "Tipo de Dato", "TipoDato", true, dataTypes );

                // ShowDialog returns a nullable bool; reading Value when it is null throws, and
                // the catch reports that.
                if (popup.ShowDialog().Value)
                {
                    var webName = popup.GetFieldValue("Web") as string;
                    var attribute = popup.GetFieldValue("Atributo") as Int32?;
                    var attributeDisplay = $"Atributo_{attribute}";
                    var name = popup.GetFieldValue("Nombre") as string;
                    var dataType = popup.GetFieldValue("Tipo de Dato") as string;
                    dataType = dataType.Replace(" ", "_");

                    this.Facade.SaveCategoriasWebAtributos(webName, attributeDisplay, name, dataType, null, false);
                }

                this.SearchBtn_Click(null, null);
            } catch ( Exception ex ) {
                ExceptionHandler.HandleException( ex, this );
            }
        }

        /// <summary>
        /// Same flow as AddNewProductWebCategory, with the SKU title and the true flag.
        /// </summary>
        private void AddNewSKUWebCategory(object sender, RoutedEventArgs e)
        {

            try
            {
                MessageInputPopup popup = new MessageInputPopup("Agregar atributo Web de SKU", null, true, true);
                popup.AddTextField("Web", "Web:", true);

                var attrNumbers = Enumerable.Range(1, 10).ToList();
                popup.AddComboField("Atributo", "Atributo:", true, attrNumbers);

                popup.AddTextField("Nombre", "Nombre:", true);

                var dataTypes = attrNumbers.Select(x => $"ComboBox { x }").ToList();
                popup.AddComboField("Tipo de Dato", "TipoDato", true, dataTypes);

                if (popup.ShowDialog().Value)
                {
                    var webName = popup.GetFieldValue("Web") as string;
                    var attribute = popup.GetFieldValue("Atributo") as Int32?;
                    var attributeDisplay = $"Atributo_{attribute}";
                    var name = popup.GetFieldValue("Nombre") as string;
                    var dataType = popup.GetFieldValue("Tipo de Dato") as string;
                    dataType = dataType.Replace(" ", "_");

                    this.Facade.SaveCategoriasWebAtributos(webName, attributeDisplay, name, dataType, null, true);
                }

                this.SearchBtn_Click(null, null);

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        /// <summary>
        /// Reloads both lists from the facade under a wait cursor. The other handlers call it with
        /// null arguments, which it never reads.
        /// </summary>
        private void SearchBtn_Click( object sender, RoutedEventArgs e ) {
            try {
                using ( this.WaitCursor() ) {
                    this.DataGrid.ItemsSource = this.Facade.GetCategoriasWeb(false);
                    this.DataGridSKU.ItemsSource = this.Facade.GetCategoriasWeb(true);
                }
            } catch ( Exception ex ) {
                ExceptionHandler.HandleException( ex, this );
            }
        }

        /// <summary>
        /// Pair that identifies a row before editing; the two nested classes have the same shape,
        /// one for each grid.
        /// </summary>
        private class ProductWebAtributesOldValues {
            public string WebName { get; set; }
            public string Atribute { get; set; }
        }

        private class SKUWebAtributesOldValues {
            public string WebName { get; set; }
            public string Atribute { get; set; }
        }


    }

    /// <summary>
    /// Shows only the number of a stored attribute text and rebuilds the text on the way back;
    /// ProvideValue returns the instance itself, so XAML can use it inline as a markup extension.
    /// </summary>
    public class AtributeConverter : MarkupExtension, IValueConverter
    {
        public AtributeConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string atributeStr = value as string;
                // Skips the nine characters of "Atributo_", so "Atributo_4" becomes "4". Null or a
                // shorter text throws, and the catch returns the value unchanged.
                string atrributeNum = atributeStr.Substring(9);
                return atrributeNum;
            }
            catch (Exception)
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Restores the prefix, so "4" goes back as "Atributo_4".
            return $"Atributo_{value}";
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    /// <summary>
    /// Turns a stored data type text into the zero-based index of the editor's choice list.
    /// </summary>
    public class DataTypeConverter : MarkupExtension, IValueConverter
    {
        public DataTypeConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string atributeStr = value as string;
                // An empty string selects the first entry.
                if (atributeStr == "")
                    return 0;

                // Skips the nine characters of "ComboBox_" or "ComboBox ", so "ComboBox_5" leaves
                // "5", which is parsed as 5 and decremented to index 4.
                string atrributeNum = atributeStr?.Substring(9);

                Int32 atrributeIndex = 0;
                Int32.TryParse(atrributeNum, out atrributeIndex);

                atrributeIndex--;
                // Text that does not parse, including null, leaves 0, which becomes -1 here and is
                // returned as 1.
                if (atrributeIndex < 0)
                    return (atrributeIndex * -1);

                return atrributeIndex;
            }
            catch (Exception)
            {
                // A text shorter than nine characters throws in Substring and is returned
                // unchanged.
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
             // The editor returns the list index, and the text uses index plus one. It comes out
             // in the space form, and ValidateRow then turns the space into an underscore.
             return $"ComboBox { System.Convert.ToInt32( value ) + 1 }";
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
