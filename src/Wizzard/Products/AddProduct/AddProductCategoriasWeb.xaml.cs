/*
 * Builds one table per web channel returned by the server facade and reads back the values a user
 * enters for a product's web category. Assigning Facade clears the panel and, for each web,
 * creates a ListView with five fixed columns plus one editable combo column per custom category of
 * that web, then adds a single row whose item is the web name. The cell controls made from the
 * column templates register themselves in ElementsList when they load or, for the checkbox, when
 * its checked state changes. GetCategoryWebItems later finds a web's controls through the first
 * comma-separated part of their Tag and reads them by position. Numeric boxes are kept to digits
 * by ValidateInput, and the combo text is a comma-joined list kept by MultiSelectChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using IPoint.Server.BL;
using System.Text.RegularExpressions;
using IPoint.Entities;
using System.Xml;
using System.IO;
using System.Security;

namespace BeldeVik.Wizzard.Products.AddProduct
{
    /// <summary>
    /// Interaction logic for AddProductCategoriasWeb.xaml
    /// </summary>
    public partial class AddProductCategoriasWeb : UserControl, IWizzard
    {
        /// <summary>
        /// One ListView per web, in the order the facade returned the webs; filled by
        /// InitializeTables.
        /// </summary>
        private List<ListView> WebCategoriesTableList { get; set; }
        /// <summary>
        /// Keyed by web name, each value an empty string set when that web's table is built.
        /// </summary>
        private Dictionary<string, string> CustomColumnValues { get; set; }
        private ServerFacade _facade { get; set; }
        /// <summary>
        /// Setting the facade stores it and at once rebuilds the tables from the server, so no
        /// table exists until this is assigned.
        /// </summary>
        public ServerFacade Facade
        {
            get { return _facade; }
            set { FacadeChanged(value); }
        }
        public EventHandler<EventArgs> RequiredComplete { get; set; }
        public EventHandler<EventArgs> RequiredIncomplete { get; set; }
        /// <summary>
        /// Registry of the cell controls created from the column templates; each control is added
        /// once, in the order its Loaded or check-change handler runs, and GetCategoryWebItems
        /// depends on that order.
        /// </summary>
        public List<FrameworkElement> ElementsList { get; set; }
        public string Title
        {
            get { return "Categorias Web"; }
            set { }
        }
        public bool Valid { get; set; }
        public bool Skippable { get; set; }
        /// <summary>
        /// Names of the webs that got a table; replaced on each rebuild.
        /// </summary>
        public List<string> Webs { get; set; }
        public AddProductCategoriasWeb()
        {
            InitializeComponent();
            WebCategoriesTableList = new List<ListView>();
            ElementsList = new List<FrameworkElement>();
            CustomColumnValues = new Dictionary<string, string>();
            Webs = new List<string>();
            Valid = true;
        }

        private void FacadeChanged(ServerFacade facade)
        {
            _facade = facade;
            InitializeTables();
        }

        private void InitializeTables()
        {
            this.MainStackPanel.Children.Clear();
            List<string> websWithEnabledCategory = Facade.GetWebsFromCategoriasWeb();
            Webs = websWithEnabledCategory;

            foreach (string web in websWithEnabledCategory)
            {
                ListView lstView = CreateDefaultListView();
                // Dictionary.Add throws when the web name is already a key, whether it is repeated
                // in the list or kept from an earlier rebuild.
                CustomColumnValues.Add(web, "");
                // Custom columns come after the five fixed ones, which is why GetCategoryWebItems
                // reads combos from index 4 on.
                AddCustomColumns(lstView, web);
                WebCategoriesTableList.Add(lstView);
                // The row's item is the web name string; it becomes each cell's DataContext, which
                // LoadedEvent and CheckBoxChangedEvent copy into Tag.
                AddInitialItems(lstView, web);
                this.MainStackPanel.Children.Add(lstView);
            }
        }

        private List<UIElement> ChkList = new List<UIElement>();

        /// <summary>
        /// Columns are added in the order GetCategoryWebItems reads them back: checkbox, then
        /// title, priority and safety-stock boxes. WEB has no cell template, so it adds no control
        /// to ElementsList.
        /// </summary>
        private ListView CreateDefaultListView()
        {
            ListView lstView = new ListView();
            GridView v = new GridView();
            var WebColumn = new GridViewColumn();
            WebColumn.Header = "WEB";
            var Habilitado = new GridViewColumn();
            Habilitado.Header = "Habilitado";
            Habilitado.CellTemplate = new DataTemplate();
            Habilitado.CellTemplate.VisualTree = CreateChkBoxFactory();
            var TituloWeb = new GridViewColumn();
            TituloWeb.Header = "Título Web";
            TituloWeb.CellTemplate = new DataTemplate();
            TituloWeb.CellTemplate.VisualTree = CreateWebTxtBoxFactory();
            var CategoryPriority = new GridViewColumn();
            CategoryPriority.Header = "Prioridad Categoría";
            CategoryPriority.CellTemplate = new DataTemplate();
            CategoryPriority.CellTemplate.VisualTree = CreateCategoryPriorityTxtBoxFactory();
            var StockSecurity = new GridViewColumn();
            StockSecurity.Header = "Stock Seguridad";
            StockSecurity.CellTemplate = new DataTemplate();
            StockSecurity.CellTemplate.VisualTree = CreateSecStockTxtBoxFactory();

            v.Columns.Add(WebColumn);
            v.Columns.Add(Habilitado);
            v.Columns.Add(TituloWeb);
            v.Columns.Add(CategoryPriority);
            v.Columns.Add(StockSecurity);

            lstView.View = v;

            return lstView;
        }

        /// <summary>
        /// Title box: registered on load but, unlike the numeric boxes, not passed through
        /// ValidateInput.
        /// </summary>
        private FrameworkElementFactory CreateWebTxtBoxFactory()
        {
            FrameworkElementFactory listItem = new FrameworkElementFactory(typeof(TextBox));
            listItem.SetValue(TextBox.WidthProperty, 100.0);
            listItem.SetValue(TextBox.MarginProperty, new Thickness(10, 0, 0, 0));
            listItem.AddHandler(TextBox.LoadedEvent, new RoutedEventHandler(LoadedEvent));
            return listItem;
        }

        /// <summary>
        /// Safety-stock box starts at "0" and is kept numeric by ValidateInput.
        /// </summary>
        private FrameworkElementFactory CreateSecStockTxtBoxFactory()
        {
            FrameworkElementFactory listItem = new FrameworkElementFactory(typeof(TextBox));
            listItem.SetValue(TextBox.WidthProperty, 100.0);
            listItem.SetValue(TextBox.MarginProperty, new Thickness(20, 0, 0, 0));
            listItem.SetValue(TextBox.TextProperty, "0");
            listItem.AddHandler(TextBox.LoadedEvent, new RoutedEventHandler(LoadedEvent));
            listItem.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(ValidateInput));
            
            return listItem;
        }

        /// <summary>
        /// The checkbox starts checked and joins ElementsList only through CheckBoxChangedEvent,
        /// that is once a Checked or Unchecked event reaches it.
        /// </summary>
        private FrameworkElementFactory CreateChkBoxFactory()
        {
            FrameworkElementFactory listItem = new FrameworkElementFactory(typeof(CheckBox));
            listItem.SetValue(CheckBox.MarginProperty, new Thickness(30, 0, 0, 0));
            listItem.SetValue(CheckBox.IsCheckedProperty, true);
            listItem.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(CheckBoxChangedEvent));
            listItem.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(CheckBoxChangedEvent));
            return listItem;
        }

        /// <summary>
        /// Set up like the safety-stock box: default "0" and ValidateInput on every change.
        /// </summary>
        private FrameworkElementFactory CreateCategoryPriorityTxtBoxFactory()
        {
            FrameworkElementFactory listItem = new FrameworkElementFactory(typeof(TextBox));
            listItem.SetValue(TextBox.WidthProperty, 100.0);
            listItem.SetValue(TextBox.MarginProperty, new Thickness(20, 0, 0, 0));
            listItem.SetValue(TextBox.TextProperty, "0");
            listItem.AddHandler(TextBox.LoadedEvent, new RoutedEventHandler(LoadedEvent));
            listItem.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(ValidateInput));
            return listItem;
        }

        /// <summary>
        /// Text that Int32.TryParse rejects has its non-digit characters removed, and an empty
        /// result becomes "0": "12a" gives "12", "abc" gives "" and then "0". A signed value such
        /// as "-5" parses and is kept, and a digit string too large for Int32 passes through
        /// unchanged. Assigning Text raises TextChanged again, and that second pass leaves the
        /// cleaned text as it is.
        /// </summary>
        private void ValidateInput(object o, TextChangedEventArgs e)
        {
            TextBox txtbx = (o as TextBox);
            int number;
            bool result = Int32.TryParse(txtbx.Text, out number);
            if (!result)
            {
                txtbx.Text = Regex.Replace(txtbx.Text, "[^\\d]", "");
            }

            if(txtbx.Text == string.Empty)
            {
                txtbx.Text = "0";
            }
        }
        
        /// <summary>
        /// Collects the values entered for one web. Its controls are those whose Tag starts with
        /// category before the first comma, and their positions are taken to follow ElementsList
        /// order: checkbox at 0, title at 1, priority at 2, safety stock at 3, then one combo per
        /// custom column. Priority and stock go through Int32.Parse, so their text must be an
        /// integer.
        /// </summary>
        public WebCategoryItem GetCategoryWebItems(string category)
        {
            //Get elements with this specific category
            List<FrameworkElement> categoryWebElement = ElementsList.Where(e => e.Tag.ToString().Split(',')[0] == category).ToList();

            //Initialize list with enough emptiness
            var custColValues = new string[10];
            // Slots with no combo stay as empty strings; the array holds at most ten custom
            // values.
            for (int i = 0; i < custColValues.Length; i++)
            {
                custColValues[i] = "";
            }

            //Start at 4 to skip initial elements
            for (int i = 4; i < categoryWebElement.Count; i++)
            {
                // Control i fills slot i - 4, so the fifth control goes to slot 0.
                var item = categoryWebElement[i] as ComboBox;
                custColValues[i - 4] = item.Text;
            }

            bool Enabled = (categoryWebElement[0] as CheckBox).IsChecked.Value;
            string TituloWeb = (categoryWebElement[1] as TextBox).Text;
            int CategoryPriority = Int32.Parse((categoryWebElement[2] as TextBox).Text);
            int SecurityStock = Int32.Parse((categoryWebElement[3] as TextBox).Text);
            return new WebCategoryItem(TituloWeb,Enabled,SecurityStock,CategoryPriority,custColValues);
        }

        private void AddInitialItems(ListView lstView, string category)
        {
            lstView.Items.Add(category);
        }

        /// <summary>
        /// Adds one editable combo column per custom category returned for the web. Each tuple's
        /// second item is the header and, joined after the web name, the Tag of both the combo and
        /// the checkboxes in its item template, which is how MultiSelectChanged pairs a checkbox
        /// with its combo.
        /// </summary>
        private void AddCustomColumns(ListView table, string web)
        {
            var cuttomValues = Facade.GetCategoriasWeb(web);
            // Add the few custom categories dynamically
            int x = 1;
            foreach (Tuple<string,string,string,string> item in cuttomValues)
            {
                var col = new GridViewColumn();
                col.CellTemplate = new DataTemplate();
                FrameworkElementFactory comboCustomFactory = new FrameworkElementFactory(typeof(ComboBox));
                comboCustomFactory.SetValue(TextBox.WidthProperty, 200d);
                comboCustomFactory.SetValue(TextBox.MarginProperty, new Thickness(20, 0, 0, 0));
                comboCustomFactory.AddHandler(TextBox.LoadedEvent, new RoutedEventHandler(LoadedEvent));
                comboCustomFactory.SetValue(ComboBox.IsEditableProperty, true);
                comboCustomFactory.SetValue(ComboBox.ItemTemplateProperty, MultiSelectTemplate(web + "," + item.Item2));
                comboCustomFactory.SetValue(ComboBox.TagProperty, web + "," + item.Item2);
                comboCustomFactory.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(CustomComboTextChanged));
                var isMultiSelect = Facade.GetValoresCategoriaWeb(x);
                // The option strings from the server are flattened into distinct combo items.
                var items = MultiSelectItems(isMultiSelect);
                comboCustomFactory.SetValue(ComboBox.ItemsSourceProperty, items);
                col.CellTemplate.VisualTree = comboCustomFactory;

                col.Header = item.Item2;
                (table.View as GridView)?.Columns.Add(col);
                x++;
            }
        }


        /// <summary>
        /// Builds the item template from a XAML string so each checkbox Tag carries the web and
        /// column pair; SecurityElement.Escape keeps quotes, ampersands or angle brackets in the
        /// name from breaking the markup. Each item shows a checkbox and the option text bound to
        /// the item itself.
        /// </summary>
        private DataTemplate MultiSelectTemplate(string headerName)
        {
            //Cadena del xml
            var sr = new StringReader("<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><StackPanel Name=\"MultiSelectStack\" Orientation=\"Horizontal\"><CheckBox Name=\"chkBoxSelect\" Width = \"20\" Tag=\"" + SecurityElement.Escape(headerName) + "\"/><TextBlock Text = \"{Binding .}\" Width = \"100\" /></StackPanel></DataTemplate>");
            //Convertir string a xml
            var xr = XmlReader.Create(sr);
            //Generar recurso
            DataTemplate dataTemplate = XamlReader.Load(xr) as DataTemplate;
            return dataTemplate;
        }

        //Event que dispara el evento
        private void CustomComboTextChanged(object sender, EventArgs e)
        {
            var stackPanel = sender as ComboBox;
            var txtbx = stackPanel.Text;
        }

        private void CustomComboTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Records checkboxes whose parent is a StackPanel, the item template layout, in ChkList
        /// once each.
        /// </summary>
        private void MultiSelectLoaded(object sender, RoutedEventArgs e)
        {
            //Me interesa el stackpanel
            var checkBox = (CheckBox)sender;
            if (checkBox.Parent?.GetType() == typeof(StackPanel))
            {
                if (!ChkList.Contains(checkBox))
                {
                    ChkList.Add(checkBox);
                }
            }
        }

        /// <summary>
        /// Keeps the combo text as a comma-joined list of the checked items. A check appends
        /// ",item" or just "item" when the text is empty. An uncheck removes the first entry that
        /// equals the item exactly, so "a,b" becomes "b" when a is cleared.
        /// </summary>
        private void MultiSelectChanged(object sender, RoutedEventArgs e)
        {
            var chkbox = (CheckBox)sender;
            //Me interesa el stackpanel
            if (chkbox.Parent?.GetType() == typeof(StackPanel))
            {
                //Stackpanel
                var stackpanel = chkbox.Parent as StackPanel;
                //Textblock selection
                var txtBlock = stackpanel.Children[1] as TextBlock;
                // The option text comes from the TextBlock at index 1 of the item's StackPanel,
                // matching the layout from MultiSelectTemplate; an empty option changes nothing.
                string getSelection = txtBlock.Text;
                if (getSelection == string.Empty)
                    return;
                //Checked
                if (chkbox.IsChecked.Value)
                {
                    //Es el nombre de la categoria personalizada
                    var tag = chkbox.Tag.ToString().Split(',');

                    //First or default para que devuelva null si no hay ningún fw element con nombre x
                    var combo = ElementsList.Where(x => x.Tag.ToString() == chkbox.Tag.ToString()).FirstOrDefault() as ComboBox;
                    string separator = combo.Text != "" ? "," : combo.Text;
                    combo.Text = combo.Text + separator+ getSelection;
                }
                //Unchecked
                else
                {
                    // The combo is found by its full Tag, web plus column name, which equals the
                    // checkbox Tag.
                    var combo = ElementsList.Where(x => x.Tag.ToString() == chkbox.Tag.ToString()).FirstOrDefault() as ComboBox;
                    string oldItems = combo.Text;
                    string newItems = oldItems;
                    List<string> parts = oldItems.Split(',').ToList();
                    if (parts.Remove(getSelection))
                    {
                        newItems = string.Join(",", parts);
                    }
                    combo.Text = newItems;
                }
            }
        }

        /// <summary>
        /// Each input string is a comma-separated list; ["a,b", "b,c"] yields [a, b, c], with first
        /// occurrences kept in order.
        /// </summary>
        private List<String> MultiSelectItems(List<string> gList)
        {
            List<string> itemsList = new List<string>();
            foreach (string glist in gList)
            {
                List<string> items = glist.Split(',').ToList();
                foreach (string item in items)
                {
                    itemsList.Add(item);
                }
            }
            return itemsList.Distinct().ToList();
        }

        /// <summary>
        /// Registers each loaded combo or text box once; Loaded can run again for the same control,
        /// hence the Contains check. Text boxes take the row item, the web name, as Tag, while
        /// combos keep the "web,column" Tag set by their factory.
        /// </summary>
        private void LoadedEvent(object sender, EventArgs e)
        {
            if (sender is ComboBox)
            {
                var combo = sender as ComboBox;
                var rowBinding = combo.DataContext;

                if (!ElementsList.Contains(combo))
                {
                    ElementsList.Add(combo);
                }

            }
            else if (sender is TextBox)
            {
                var txtbx = sender as TextBox;
                var rowBinding = txtbx.DataContext;
                txtbx.Tag = rowBinding;

                if (!ElementsList.Contains(txtbx))
                {
                    ElementsList.Add(txtbx);
                }
            }

        }


        /// <summary>
        /// Tags the checkbox with its row item, the web name, and registers it once.
        /// </summary>
        private void CheckBoxChangedEvent(object sender, EventArgs e)
        {
            var chkbox = sender as CheckBox;
            var rowBinding = chkbox.DataContext;
            chkbox.Tag = rowBinding;

            if (!ElementsList.Contains(chkbox))
            {
                ElementsList.Add(chkbox);
            }
        }
    }
}
