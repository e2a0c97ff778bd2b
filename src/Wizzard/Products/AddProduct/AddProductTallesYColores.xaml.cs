/*
 * Runs a product-wizard step where the user picks category values and sizes (talles) that define
 * the product's variants. Choosing a unidad de gestión builds one column per structure. Each
 * column has a combo of values, a list of chosen values and an add button. Picking a value moves
 * it out of the combo's list and into the chosen list, and its remove button moves it back.
 * Dictionaries keyed by the generated buttons and combos link each row to its value, source combo
 * and panel. Picks and removals are reported to the wizard's stock control, and category values
 * also to the images control, so MainWizard and ImagenesUserControl must be set before the user
 * interacts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

using IPoint.Commons.Utils;

using IPoint.Entities;
using IPoint.Common.BL;
using IPoint.Commons.Interfaces;
using MaterialDesignThemes.Wpf;
using IPoint.Commons.UI.Controls;

namespace BeldeVik.Wizzard.Products.AddProduct
{
    /// <summary>
    /// Holds a name, the raw image bytes, the category value the image belongs to and the WPF Image
    /// that shows it.
    /// </summary>
    public class ImgItem
    {
        public string Name { get; set; }
        public byte[] ImgBytes { get; set; }
        public ValorCategoria Category { get; set; }

        public Image Image { get; set; }
        public ImgItem(string name, byte[] bytearr, ValorCategoria cat, Image img)
        {
            this.Name = name;
            this.ImgBytes = bytearr;
            this.Category = cat;
            this.Image = img;
        }
        public ImgItem()
        {

        }
    }


    public partial class AddProductTallesYColores : UserControl, IWizzard
    {

        #region Implement Interface
        public EventHandler<EventArgs> RequiredComplete { get; set; }
        public EventHandler<EventArgs> RequiredIncomplete { get; set; }


        /// <summary>
        /// Maps each generated combo to the panel that lists its chosen values. GenerateStackPanel
        /// fills it and cmbChangedCategoria reads it.
        /// </summary>
        Dictionary<ComboBox, StackPanel> cmbStackDict { get; set; }
        /// <summary>
        /// Caches the structure list for each unidad de gestión. Only the first fetched list is
        /// kept, and SaveValorCategoria adds new values to it, so those values survive a later
        /// reselection.
        /// </summary>
        Dictionary<UnidadGestion, List<EstructuraUnidadGestion>> MemoryStructures { get; set; }
        /// <summary>
        /// Maps every remove button, for both category and talle rows, to the row panel it sits in,
        /// so RmvBtnClick can detach that row.
        /// </summary>
        Dictionary<Button, StackPanel> cmbButtonDict { get; set; }
        /// <summary>
        /// A button's presence here marks its row as a category value. RmvBtnClick treats any other
        /// button as a talle row.
        /// </summary>
        Dictionary<Button, ValorCategoria> RmvBtnCategoriaDict { get; set; }
        
        Dictionary<Button, Talle> RmvBtnTalleDict {get; set;}
        /// <summary>
        /// Maps each remove button to the combo its value came from, so removal can return the
        /// value to that combo's list.
        /// </summary>
        Dictionary<Button, ComboBox> RmvBtnCmbDict { get; set; }
        public BeldeVik.Ediciones.Productos.AddProductWizzard MainWizard { get; set; }

        /// <summary>
        /// Holds the colour chosen in the current add-value popup. AddValorCategoriaPopup resets it
        /// to null, and a null value is sent as "0,0,0".
        /// </summary>
        private Color? ColorToAdd { get; set; }

        /// <summary>
        /// Builds a new list on every read: category values first, then talles. The setter discards
        /// its input.
        /// </summary>
        public List<ISTEntity> SelectedValues
        {
            get
            {
                var valoresCategorias = SelectedValoresCategorias.Cast<ISTEntity>();
                var talles = SelectedTalles.Cast<ISTEntity>();
                return valoresCategorias.Concat(talles).ToList();
             }
            private set
            {
            }
        }

        public List<ValorCategoria> SelectedValoresCategorias { get; set; }
        public List<Talle> SelectedTalles { get; set; }

        public AddProductImagenes ImagenesUserControl {get;set;}

        public bool Skippable { get; set; }

        /// <summary>
        /// The getter returns a fixed title and the setter ignores assignments.
        /// </summary>
        public string Title
        {
            get
            {
                return "Talles y Colores";
            }
            set
            {

            }
        }


        UnidadGestion SelectedUnidadGestion { get; set; }
        TalleriaSelectionData SelectedTalleria { get; set; }

        /// <summary>
        /// Creates every dictionary and list up front, so event handlers never find a null
        /// collection. Valid starts as true.
        /// </summary>
        public AddProductTallesYColores()
        {
            InitializeComponent();
            cmbStackDict = new Dictionary<ComboBox, StackPanel>();
            cmbButtonDict = new Dictionary<Button, StackPanel>();
            SelectedValoresCategorias = new List<ValorCategoria>();
            SelectedTalles = new List<Talle>();
            RmvBtnCategoriaDict = new Dictionary<Button, ValorCategoria>();
            RmvBtnTalleDict = new Dictionary<Button, Talle>();
            RmvBtnCmbDict = new Dictionary<Button, ComboBox>();
            MemoryStructures = new Dictionary<UnidadGestion, List<EstructuraUnidadGestion>>();
            Valid = true;
        }

        /// <summary>
        /// Replaces the generated columns with ones for the new unit. GetStructureList reads
        /// MainWizard, so MainWizard must be assigned first.
        /// </summary>
        public void SetSelectedUnidadGestion(UnidadGestion ug)
        {
            SelectedUnidadGestion = ug;
            ClearStackPanels();
            GenerateStackPanels();
        }

        /// <summary>
        /// Removes children from the end down to index 1, so the child at index 0 stays and the
        /// indices of children not yet removed do not shift. With four children, indices 3, 2 and 1
        /// are removed.
        /// </summary>
        private void ClearStackPanels()
        {
            for(int i = MainStructuresPanel.Children.Count - 1; i >= 1; i--)
            {
                MainStructuresPanel.Children.RemoveAt(i);
            }
        }

        /// <summary>
        /// Acts only when status is false: it drops the talleria, clears the chosen talles and
        /// their rows, and hides the talle area. A true status changes nothing.
        /// </summary>
        public void TalleriaStatusChanged(bool status)
        {
            if(status == false)
            {
                SelectedTalleria = null;
                stkTallesContainer.Children.Clear();
                SelectedTalles.Clear();
                stkTalles.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Adds one column for each structure, in the order GetStructureList returns them.
        /// </summary>
        private void GenerateStackPanels()
        {
            List<EstructuraUnidadGestion> estructuras = GetStructureList();

            foreach(EstructuraUnidadGestion ug in estructuras)
            {
                StackPanel stk = GenerateStackPanel(ug);
                MainStructuresPanel.Children.Add(stk);
            }

        }

        /// <summary>
        /// Builds one column: a bold, underlined category title, a 300×300 scroll area for chosen
        /// values, and a row with the value combo and a green add button.
        /// </summary>
        private StackPanel GenerateStackPanel(EstructuraUnidadGestion ug)
        {
            StackPanel stkContainer = new StackPanel();

            stkContainer.Orientation = Orientation.Vertical;
            
            stkContainer.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            stkContainer.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            stkContainer.Margin = new System.Windows.Thickness(20, 0, 0, 0);

            Label lbl = new Label();
            TextBlock tbl = new TextBlock();

            tbl.Text = ug.Categoria.Nombre;
            tbl.FontWeight = FontWeights.Bold;
            tbl.TextDecorations = TextDecorations.Underline;
            lbl.Content = tbl;
            stkContainer.Children.Add(lbl);

            ScrollViewer sv = new ScrollViewer();

            sv.CanContentScroll = true;

            StackPanel stkSelectedValues = new StackPanel();
            stkSelectedValues.Orientation = Orientation.Vertical;
            stkSelectedValues.Width = 300;
            stkSelectedValues.Height = 300;

            sv.Content = stkSelectedValues;

            stkContainer.Children.Add(sv);

            StackPanel stk = new StackPanel();


            stk.Orientation = Orientation.Horizontal;

            ComboBox cmb = new ComboBox();

            cmb.Margin = new System.Windows.Thickness(0, 20, 0, 0);

            // The handlers cast this source back to List<ValorCategoria> and edit it in place, so
            // the list shrinks and grows as values are picked and returned.
            cmb.ItemsSource = ug.ValoresRealesHeredados;
            cmb.DisplayMemberPath = "ValorYCodigo";

            cmb.SelectionChanged += new SelectionChangedEventHandler(cmbChangedCategoria); ;

            // A VirtualizingStackPanel items panel makes the combo create containers only for
            // visible items, which keeps long value lists responsive.
            cmb.ItemsPanel = new ItemsPanelTemplate();
            System.Windows.FrameworkElementFactory factory = new System.Windows.FrameworkElementFactory(typeof(VirtualizingStackPanel));
            cmb.ItemsPanel.VisualTree = factory;

            cmb.Width = 200;


            Button btn = new Button();

            btn.Content = new PackIcon();
            btn.Margin = new System.Windows.Thickness(30, 0, 0, 0);
            (btn.Content as PackIcon).Kind = PackIconKind.Plus;
            btn.Background = System.Windows.Media.Brushes.Green;

            btn.Click += new RoutedEventHandler(AddButtonClick);

            //Guardamos el tag en el boton para poder realizar el guardado de la categoria en el costado correcto
            btn.Tag = new Tuple<EstructuraUnidadGestion, ComboBox>(ug, cmb);

            stk.Children.Add(cmb);
            stk.Children.Add(btn);

            stkContainer.Children.Add(stk);


            // Links the combo to its chosen-values panel so that a selection in the combo adds its
            // row to this column.
            cmbStackDict.Add(cmb, stkSelectedValues);

            return stkContainer;
        }


        /// <summary>
        /// Replaces the list with a new empty one. Panels, rows and combos are left as they are.
        /// </summary>
        public void RefreshSelectedValoresCategorias()
        {
            SelectedValoresCategorias = new List<ValorCategoria>();
        }



        /// <summary>
        /// Reads the structure and combo from the button's Tag and shows the popup modally under a
        /// wait cursor. On OK it formats the chosen colour as decimal "R,G,B": for example
        /// (255,128,0) becomes "255,128,0", and no colour gives "0,0,0". It then saves the new
        /// value into that combo.
        /// </summary>
        private void AddButtonClick(object sender, RoutedEventArgs e)
        {

                Tuple<EstructuraUnidadGestion, ComboBox> tuple = (sender as Button).Tag as Tuple<EstructuraUnidadGestion, ComboBox>;

                EstructuraUnidadGestion estr = tuple.Item1;

                MessageInputPopup msg = AddValorCategoriaPopup(estr);

                using (var wait = new WaitCursorHelper(this))
                {

                    if (msg.ShowWindowDialog(wait) == true)
                    {
                        string codigo = msg.GetFieldValue("Codigo") as string;
                        string valor = msg.GetFieldValue("Valor") as string;
                        string RGB = ColorToAdd == null ? "0,0,0" : "" + ColorToAdd.Value.R + "," + ColorToAdd.Value.G + "," + ColorToAdd.Value.B;

                        SaveValorCategoria(estr, codigo, valor, tuple.Item2, RGB);
                    }

                }

        }


        /// <summary>
        /// Builds the add-value popup. The Codigo field is required and pre-filled with a code
        /// derived from the category's existing codes. Valor is also required.
        /// </summary>
        private MessageInputPopup AddValorCategoriaPopup(EstructuraUnidadGestion estr)
        {

            MessageInputPopup msg = new MessageInputPopup("Agregar valor a " + estr.Categoria.Nombre);

            List<string> codes = estr.Categoria.Valores.Select(x => x.Codigo).ToList();

            string nextcode = StringUtils.GetNextString(codes);

            // Clears any colour left over from an earlier popup, so a new value does not inherit
            // it.
            ColorToAdd = null;


            msg.AddTextField("Codigo", "Codigo", true, null, default, nextcode);
            msg.AddTextField("Valor", "Valor", true);


            // Reaches into the popup's layout by position: the third child of its DockPanel must
            // be the LayoutControl, and that control's first child must be a LayoutGroup. Any
            // other layout makes these casts return null.
            var msgDockPanel = msg.Content as DockPanel;

            var layoutControl = msgDockPanel.Children[2] as DevExpress.Xpf.LayoutControl.LayoutControl;

            var layoutgroup = layoutControl.Children[0] as DevExpress.Xpf.LayoutControl.LayoutGroup;

            AddSelectColorButtonElement(layoutgroup);

            return msg;


        }


        /// <summary>
        /// Adds a "Seleccionar color" button next to a 20×20 swatch. The swatch is stored in the
        /// button's Tag so the click handler can fill it.
        /// </summary>
        private void AddSelectColorButtonElement(DevExpress.Xpf.LayoutControl.LayoutGroup layoutgroup)
        {
            Button btnSelectColor = new Button() { Content = "Seleccionar color" };
            btnSelectColor.Click += ColorPickerButtonClick;


            Rectangle rect_color = new Rectangle();
            rect_color.Width = 20;
            rect_color.Height = 20;

            StackPanel stkColor = new StackPanel();
            stkColor.Orientation = Orientation.Horizontal;

            rect_color.Margin = new System.Windows.Thickness(15, 0, 0, 0);

            btnSelectColor.Tag = rect_color;

            stkColor.Children.Add(btnSelectColor);
            stkColor.Children.Add(rect_color);

            layoutgroup.Children.Add(stkColor);
        }



        /// <summary>
        /// Opens a colour chooser that starts at black and is owned by the window containing the
        /// button. On OK it fills the swatch and stores the colour in ColorToAdd. Cancelling keeps
        /// the earlier choice.
        /// </summary>
        private void ColorPickerButtonClick(object sender, RoutedEventArgs e)
        {

            ColorChooser colorChooser = new ColorChooser(Color.FromRgb(0, 0, 0));

            Button btnSelectColor = sender as Button;

            Rectangle rectangle = btnSelectColor.Tag as Rectangle;

            Window parentWindow = Window.GetWindow(sender as DependencyObject);

            colorChooser.Owner = parentWindow;

            using (var wait = new WaitCursorHelper(this))
            {

              

                if (colorChooser.ShowWindowDialog(wait).Value == true)
                {


                    Color res = colorChooser.Color;

                    rectangle.Fill = new SolidColorBrush(res);

                    ColorToAdd = res; 

                }
                
            }
            
        }


        /// <summary>
        /// Saves the new value through the service facade, then copies it into the cached structure
        /// of the current unit, which is matched by ID.
        /// </summary>
        private void SaveValorCategoria(EstructuraUnidadGestion estr, string codigo, string valor, ComboBox colorcombo, string rgb = null)
        {

            var part = MainWizard.ServFacade.AddValorToCategoria(IDsHelper.GetEntityID<CategoriaProducto>(estr.Categoria), codigo, valor, null, rgb);

            EstructuraUnidadGestion esttrInmemory = MemoryStructures[SelectedUnidadGestion].Where(X => X.ID == estr.ID).FirstOrDefault();

            esttrInmemory.Categoria.Valores.Add(part);

            // Marks the returned entity unchanged, because it has already been saved.
            part.MarkAsUnchanged();

            List<ValorCategoria> values = colorcombo.ItemsSource as List<ValorCategoria>;

            values.Add(part);

            // Setting ItemsSource to null and then back to the same list forces the combo to
            // rebind, so it shows the appended value.
            colorcombo.ItemsSource = null;
            colorcombo.ItemsSource = values;
            colorcombo.UpdateLayout();

            // Selecting the new value raises cmbChangedCategoria, which moves it straight into the
            // chosen list.
            colorcombo.SelectedItem = part;
            
        }




 
        /// <summary>
        /// Adds a row for the picked value, records the selection, notifies the images and stock
        /// controls, and takes the value out of the combo's list so it cannot be picked twice. It
        /// then reopens the drop-down for the next pick.
        /// </summary>
        private void cmbChangedCategoria(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmb = sender as ComboBox;

            ValorCategoria selectedItem = cmb.SelectedItem as ValorCategoria;

            if (selectedItem == null)
                return; //Probablemente la entida cambia de Valor a Null por el evento de armar los combos, ignoramos el cambio


            StackPanel stk;

            //En realidad lo que recupera es el stackPanel del costado de los combos
            cmbStackDict.TryGetValue(cmb, out stk);

            if(stk != null) //Verificacion. Pero siempre debería tener
            {
                
                StackPanel newSelected = MakeSelectionStackPanelCategoria(selectedItem, cmb);

                stk.Children.Add(newSelected);

            }


            SelectedValoresCategorias.Add(selectedItem);

            ImagenesUserControl.ValorCategoriasChanged();

            MainWizard.StockControl.RefreshStockItems();

            List<ValorCategoria> values = cmb.ItemsSource as List<ValorCategoria>;

            values.Remove(cmb.SelectedItem as ValorCategoria);

            cmb.ItemsSource = values;

            // Clearing the selection raises this handler again with a null item, and the early
            // return above handles that call.
            cmb.SelectedItem = null;
            cmb.Items.Refresh();

            cmb.IsDropDownOpen = true;
        }

        /// <summary>
        /// Works like the category handler for talles, but it leaves SelectedItem set and does not
        /// notify the images control.
        /// </summary>
        private void cmbChangedTalleria(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmb = sender as ComboBox;

            Talle selectedItem = cmb.SelectedItem as Talle;

            if(selectedItem == null)
                return; //Probablemente la entida cambia de Valor a Null por el evento de armar los combos, ignoramos el cambio

            StackPanel newSelected = MakeSelectionStackPanelTalleria(selectedItem, cmb);

            stkTallesContainer.Children.Add(newSelected);

            SelectedTalles.Add(selectedItem);

            MainWizard.StockControl.RefreshStockItems();

            List<Talle> talles = cmb.ItemsSource as List<Talle>;

            talles.Remove(selectedItem);

            cmb.ItemsSource = talles;
            cmb.Items.Refresh();

            cmb.IsDropDownOpen = true;
        }



        /// <summary>
        /// Builds a row reading "Valor (Codigo)", so Valor "Rojo" with Codigo "01" shows "Rojo
        /// (01)", followed by a red delete button. The button is registered in the category, combo
        /// and row dictionaries.
        /// </summary>
        private StackPanel MakeSelectionStackPanelCategoria(ValorCategoria vcat, ComboBox sender)
        {

            StackPanel stk = new StackPanel();

            stk.Orientation = Orientation.Horizontal;

            TextBlock tbl = new TextBlock();

            tbl.Text = vcat.Valor + " (" + vcat.Codigo + ")";
            tbl.Padding = new System.Windows.Thickness(10, 0, 0, 0);
            tbl.Width = 150;

            Button btn = new Button();

            PackIcon iconremoveelement = new PackIcon();

            iconremoveelement.Kind = PackIconKind.Delete;

            btn.Content = iconremoveelement;

            btn.Background = System.Windows.Media.Brushes.DarkRed;

            btn.Click += new RoutedEventHandler(RmvBtnClick);
            btn.Margin = new System.Windows.Thickness(20, 0, 20, 0);

            RmvBtnCategoriaDict[btn] = vcat;
            RmvBtnCmbDict[btn] = sender;


            stk.Children.Add(tbl);
            stk.Children.Add(btn);


            cmbButtonDict[btn] = stk;

            return stk;
        }

        /// <summary>
        /// Builds a talle row. Its button is registered in RmvBtnTalleDict instead of the category
        /// dictionary, which is how RmvBtnClick tells the two kinds of row apart.
        /// </summary>
        private StackPanel MakeSelectionStackPanelTalleria(Talle vtalle, ComboBox sender)
        {

            StackPanel stk = new StackPanel();

            stk.Orientation = Orientation.Horizontal;

            TextBlock tbl = new TextBlock();

            tbl.Text = vtalle.Nombre;
            tbl.Padding = new System.Windows.Thickness(10, 0, 0, 0);
            tbl.Width = 100;

            Button btn = new Button();

            PackIcon iconremoveelement = new PackIcon();

            iconremoveelement.Kind = PackIconKind.Delete;

            btn.Content = iconremoveelement;

            btn.Background = System.Windows.Media.Brushes.DarkRed;

            btn.Click += new RoutedEventHandler(RmvBtnClick);
            btn.Margin = new System.Windows.Thickness(20, 0, 20, 0);

            RmvBtnTalleDict[btn] = vtalle;
            RmvBtnCmbDict[btn] = sender;


            stk.Children.Add(tbl);
            stk.Children.Add(btn);


            cmbButtonDict[btn] = stk;

            return stk;
        }

        /// <summary>
        /// Finds the row for the clicked button and decides its kind from RmvBtnCategoriaDict. It
        /// returns the value to its source list, updates the selection and the stock control, and
        /// detaches the row. Only category removals refresh the images.
        /// </summary>
        private void RmvBtnClick(object sender, RoutedEventArgs e)
        {
            StackPanel stkcmb = cmbButtonDict[sender as Button];

            if (stkcmb != null)
            {
                StackPanel stkParent = stkcmb.Parent as StackPanel;

                ValorCategoria ValorRemoved;

                RmvBtnCategoriaDict.TryGetValue(sender as Button, out ValorRemoved);

                //Si es la Categoria
                if (ValorRemoved != null)
                {
                    SelectedValoresCategorias.Remove(ValorRemoved);

                    MainWizard.StockControl.RemovedColor(ValorRemoved);

                    RmvBtnCategoriaDict.Remove(sender as Button);

                    var args = RmvBtnCmbDict[sender as Button];

                    List<ValorCategoria> valores = args.ItemsSource as List<ValorCategoria>;

                    
                    valores.Add(ValorRemoved);

                    // The restored list is sorted alphabetically by Valor, so the returned value
                    // appears in order rather than at the end.
                    IOrderedEnumerable<ValorCategoria> valuesOrdered = valores.OrderBy(x => x.Valor);

                    args.ItemsSource = valuesOrdered.ToList();
                    args.Items.Refresh();

                }
                else //Si no es la categoria => es la Talleria
                {
                    Talle TalleRemoved = RmvBtnTalleDict[sender as Button];

                    List<Talle> talles = cmbTalle.ItemsSource as List<Talle>;

                    talles.Add(TalleRemoved);

                    // Returned talles are sorted by Nombre, not by the Orden-then-Codigo order
                    // that SetSelectedTalleria applied.
                    List<Talle> talleData = talles.OrderBy(x => x.Nombre).ToList();

                    cmbTalle.ItemsSource = talleData;
                    cmbTalle.Items.Refresh();

                    SelectedTalles.Remove(TalleRemoved);

                    MainWizard.StockControl.RemovedTalle(TalleRemoved);

                    RmvBtnTalleDict.Remove(sender as Button);
                }

                stkParent.Children.Remove(stkcmb);

                if (ValorRemoved != null) //Solo debemos refrescar cuando es un color!
                {
                    ImagenesUserControl.ValorCategoriasChanged();
                }

            }
        }




        /// <summary>
        /// Queries the facade on every call but stores only the first result for each unit. Later
        /// calls return the cached list, including values added by SaveValorCategoria.
        /// </summary>
        private List<EstructuraUnidadGestion> GetStructureList()
        {
            List<EstructuraUnidadGestion> x = CommonFacade.GetAllEstructurasUnidadGestionForSKU(new EntityID<UnidadGestion>(SelectedUnidadGestion.IDUnidadGestion), MainWizard.Facade.GetAllEstructurasDeUnidadGestionConValores(MainWizard._QueryHelper));
            
            if (MemoryStructures.ContainsKey(SelectedUnidadGestion) == false)
            {
                MemoryStructures[SelectedUnidadGestion] = x;
            }
            return MemoryStructures[SelectedUnidadGestion]; 
        }



        /// <summary>
        /// Resets the chosen talles and shows the talle area even when talleria is null. ToList
        /// gives the combo its own list, so removing picks does not change talleria.Talles.
        /// </summary>
        public void SetSelectedTalleria(TalleriaSelectionData talleria)
        {
            SelectedTalleria = talleria;
            stkTallesContainer.Children.Clear();
            SelectedTalles.Clear();

            this.stkTalles.Visibility = Visibility.Visible;


            if (talleria != null)
            {
                cmbTalle.ItemsSource = talleria.Talles.OrderBy(x => x.Orden).ThenBy(y => y.Codigo).ToList();
            }
        }


        #endregion

        public bool Valid { get; set; }

        public EventHandler<EventArgs> TallesYColoresSelection { get; set; }

        /// <summary>
        /// Multiplies the number of talles by the number of colours, counting an empty selection as
        /// 1. Three talles and two colours give 6, three talles and no colours give 3, and nothing
        /// selected gives 1.
        /// </summary>
        public int AmountToGenerate
        {
            get
            {
                var tallecount = 1;
                var colorcount = 1;

                if (SelectedTalles.Count != 0)
                {
                    tallecount = SelectedTalles.Count;
                }
                if (SelectedValoresCategorias.Count != 0)
                {
                    colorcount = SelectedValoresCategorias.Count;
                }

                return tallecount * colorcount;
            }
            private set
            {
            }
        }

        /// <summary>
        /// Counts the children of MainStructuresPanel that are not collapsed. This includes the
        /// first child that ClearStackPanels keeps, when it is visible.
        /// </summary>
        public int AmountValues
        {
            get
            {
                List<UIElement> listofchilds = new List<UIElement>();
                foreach (var child in MainStructuresPanel.Children)
                {
                    if ((child as UIElement).Visibility != System.Windows.Visibility.Collapsed)
                        listofchilds.Add(child as UIElement);
                }
                return listofchilds.Count;
            }
            private set
            {
            }
        }

    }
}
