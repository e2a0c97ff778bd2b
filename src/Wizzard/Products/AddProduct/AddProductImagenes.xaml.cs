/*
 * Provides the multimedia step of a product wizard, where the user adds images by file dialog or
 * by drag and drop. Each image is filed under the colour currently picked from the
 * sizes-and-colours step, or under a placeholder bucket when no colour is chosen. Each loaded file
 * becomes an on-screen card in its colour's StackPanel and an ImgItem appended to ImgItemList,
 * holding the file name, the JPEG-encoded bytes and the colour. StackValorDictionary maps each
 * colour to its panel: colour buttons switch which panel is shown and which receives new images,
 * and ValorCategoriasChanged resyncs buttons and panels when the colour selection changes. Cards
 * can be removed or dragged onto another card to swap places, and each change is mirrored in
 * ImgItemList so its order and colours match what is shown.
 */
using IPoint.Commons.Utils;
using IPoint.Entities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BeldeVik.Wizzard;

namespace BeldeVik.Wizzard.Products.AddProduct
{
    /// <summary>
    /// Interaction logic for AddProductImagenes.xaml
    /// </summary>
    public partial class AddProductImagenes : UserControl, IWizzard
    {
        public EventHandler<EventArgs> RequiredComplete { get; set; }
        public EventHandler<EventArgs> RequiredIncomplete { get; set; }
        /// <summary>
        /// Set to true at construction and not changed in this class, so the step reports itself as
        /// valid even with no images.
        /// </summary>
        public bool Valid { get; set; }
        /// <summary>
        /// The setter discards its value, so the title always reads Multimedia.
        /// </summary>
        public string Title { get => "Multimedia"; set { } }
        public bool Skippable { get; set; }
        /// <summary>
        /// Hand-off slot between HandleImageElement, which fills it, and CurrentImageChanged, which
        /// turns it into a card and resets it to null.
        /// </summary>
        private Image CurrentImage { get; set; }
        /// <summary>
        /// Image elements of the cards on screen; entries are added with each card and removed on
        /// card removal or colour removal.
        /// </summary>
        private List<Image> ImageElementList { get; set; }

        /// <summary>
        /// Panel that receives new cards: the selected colour's panel, or the first dictionary
        /// entry when no colour is selected or after See all.
        /// </summary>
        private StackPanel CurrentStackPanel { get; set; }
        /// <summary>
        /// Source of SelectedValoresCategorias; it must be assigned before ValorCategoriasChanged
        /// is called, since the sync methods read it without a null check.
        /// </summary>
        public AddProductTallesYColores tallesYColoresWindow { get; set; }
        /// <summary>
        /// Colour given to new ImgItem entries and shown in card headers; null means no colour.
        /// </summary>
        private ValorCategoria SelectedValorCategoria { get; set; }
        /// <summary>
        /// One horizontal panel of cards per colour. The first entry, keyed by a fresh
        /// ValorCategoria, is the placeholder bucket for images added without a colour.
        /// </summary>
        public Dictionary<ValorCategoria, StackPanel> StackValorDictionary { get; set; }
        /// <summary>
        /// Ordered list of the images to save; GetImageOrder derives each image's position from it,
        /// which is why drag swaps also swap entries here.
        /// </summary>
        public List<ImgItem> ImgItemList { get; set; }
        /// <summary>
        /// Rebuilt on every RefreshColorStack so that click handlers can find the colour behind a
        /// button.
        /// </summary>
        private Dictionary<Button, ValorCategoria> ColorBtnValorCategoriaDict { get; set; }

        //HoverToolTip
        private ToolTip MainToolTip { get; set; }

        public AddProductImagenes()
        {
            InitializeComponent();
            ImageElementList = new List<Image>();
            Valid = true;


            MainToolTip = new ToolTip();
            MainToolTip.Content = "Arrastre una imagen";

            ColorBtnValorCategoriaDict = new Dictionary<Button, ValorCategoria>();
            StackValorDictionary = new Dictionary<ValorCategoria, StackPanel>();

            // Creates the placeholder bucket, makes it the target for new images and shows it, so
            // images can be added before any colour exists.
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            CurrentStackPanel = sp;
            StackValorDictionary[new ValorCategoria()] = sp;
            ImgItemList = new List<ImgItem>();

            RefreshMainStackPanel();

            ShowStackPanel();
        }

        /// <summary>
        /// Returns the one-based position in ImgItemList, for example 1 for the first entry; an
        /// item not in the list gives IndexOf's -1 plus one, which is 0.
        /// </summary>
        public int GetImageOrder(ImgItem img)
        {
            return ImgItemList.IndexOf(img) + 1;
        }

        /// <summary>
        /// Loads a file path into CurrentImage. On any failure it shows an error message under a
        /// wait cursor and rethrows, so the caller decides whether to go on with the next file.
        /// </summary>
        private void HandleFile(String fileSrc)
        {
            try
            {
                Uri fileUri = GetFileUri(fileSrc);
                BitmapImage bmpSrc = CreateBitmapSource(fileUri);
                HandleImageElement(bmpSrc);

            }
            catch (Exception ex)
            {
                using (WaitCursorHelper waitCoursor = new WaitCursorHelper(this))
                {
                    MessageHandler.ShowErrorMessage(Application.Current.MainWindow, "Hubo un error al cargar la imagen", waitCoursor);
                }

                throw ex;
            }


        }

        private void InitializeCategoriaStackDict()
        {
            // Any panel whose key is no longer selected is replaced by an empty one, and the
            // ImgItem entries of its images are removed from ImgItemList, also when no colour is
            // left.
            VcatIsRemoved();

            // Adds an empty panel only for newly selected colours; existing panels and the cards
            // in them are kept.
            foreach (var valor in tallesYColoresWindow.SelectedValoresCategorias)
            {
                if (!StackValorDictionary.TryGetValue(valor, out StackPanel _))
                {
                    StackPanel panel = new StackPanel();
                    panel.Orientation = Orientation.Horizontal;
                    StackValorDictionary[valor] = panel;
                }
            }
        }

        private void VcatIsRemoved()
        {
            // While no colour is selected, the first entry, the placeholder bucket, is the
            // target for new images and is kept.
            var keys = StackValorDictionary.Keys.Skip(tallesYColoresWindow.SelectedValoresCategorias.Any() ? 0 : 1).ToList();

            // With at least one colour selected, Skip(0) keeps the placeholder entry in the loop,
            // so its cards are dropped too unless the selection's Contains matches that key.
            foreach (var key in keys)
            {
                if (!tallesYColoresWindow.SelectedValoresCategorias.Contains(key))
                {
                    // Each card is a vertical panel whose first child is the GroupBox holding the
                    // image, the layout built by CurrentImageChanged.
                    foreach (var child in StackValorDictionary[key].Children.OfType<StackPanel>())
                    {
                        Image image = (child.Children[0] as GroupBox).Content as Image;
                        ImageElementList.Remove(image);
                        ImgItemList.RemoveAll(x => x.Image == image);
                    }
                    // The key stays in the dictionary with a fresh empty panel rather than being
                    // removed, so a colour selected again later starts with no cards.
                    StackPanel panel = new StackPanel();
                    panel.Orientation = Orientation.Horizontal;
                    StackValorDictionary[key] = panel;
                }
            }

        }

        private void RefreshMainStackPanel()
        {
            MainStackPanel.Children.Clear();
        }

        private void ShowStackPanel()
        {
            MainStackPanel.Children.Add(CurrentStackPanel);
        }

        /// <summary>
        /// Called when the colour selection of the other step changes. The colour row is shown by
        /// default, and RefreshColorStack clicks the first new button, which picks that colour and
        /// shows its panel.
        /// </summary>
        public void ValorCategoriasChanged()
        {
            RefreshMainStackPanel();
            RefreshColorStack();
            ColorHelpStack.Visibility = Visibility.Visible;

            if (tallesYColoresWindow.SelectedValoresCategorias.Count == 0)
            {
                // With no colours selected, the first dictionary entry, the placeholder bucket,
                // becomes the target again, new images get no colour and the colour row is
                // hidden.
                CurrentStackPanel = StackValorDictionary.Values.ElementAt(0);
                SelectedValorCategoria = null;
                txtBoxColor.Text = "";
                ColorHelpStack.Visibility = Visibility.Hidden;
                MainStackPanel.Children.Add(CurrentStackPanel);
            }
        }

        /// <summary>
        /// Rebuilds the colour buttons from the current selection after syncing the dictionary, so
        /// every button has a panel to show; button order follows SelectedValoresCategorias.
        /// </summary>
        private void RefreshColorStack()
        {
            ColorStackPanel.Children.Clear();
            ColorBtnValorCategoriaDict.Clear();
            InitializeCategoriaStackDict();
            foreach (var valor in tallesYColoresWindow.SelectedValoresCategorias)
            {

                var color = valor.Color;

                Button btn = new Button();

                // valor.Color exposes A, R, G and B bytes, which are copied into a WPF Color for
                // the brush.
                System.Windows.Media.Color mediaColour = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
                btn.Background = new SolidColorBrush(mediaColour);
                btn.Margin = new Thickness(20, 0, 20, 0);
                btn.Click += new RoutedEventHandler(ColorClickEvent);
                btn.ToolTip = valor.Codigo + " - " + valor.Valor;

                ColorBtnValorCategoriaDict[btn] = valor;

                ColorStackPanel.Children.Add(btn);
            }

            if (ColorStackPanel.Children.Count > 0)
            {
                // Raising Click runs ColorClickEvent as if the user had picked the first colour,
                // so a colour is selected whenever any exist.
                Button btn_click = ColorStackPanel.Children[0] as Button;
                btn_click.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }

        }

        /// <summary>
        /// Makes the clicked colour current: it highlights only its button, shows its name and
        /// swaps the main area to that colour's panel, which then receives new images.
        /// </summary>
        private void ColorClickEvent(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            ClearColorButtonsBorder();
            btn.BorderBrush = Brushes.Yellow;

            ValorCategoria clickedValorCategoria = ColorBtnValorCategoriaDict[btn];
            SelectedValorCategoria = clickedValorCategoria;
            txtBoxColor.Text = clickedValorCategoria.Valor;

            StackPanel currentStackPanel = StackValorDictionary[clickedValorCategoria];
            CurrentStackPanel = currentStackPanel;

            RefreshMainStackPanel();

            ShowStackPanel();
        }

        private void ClearColorButtonsBorder()
        {
            foreach (var child in ColorStackPanel.Children)
            {
                Button btn = child as Button;
                btn.BorderBrush = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Width and Height start at the bitmap's size in device-independent units;
        /// CurrentImageChanged later sets both to 200.
        /// </summary>
        private void HandleImageElement(BitmapSource bmpsource)
        {
            Image image = new Image();
            image.Width = bmpsource.Width;
            image.Height = bmpsource.Height;
            image.Source = bmpsource;

            CurrentImage = image;
        }

        /// <summary>
        /// A path that is not an absolute URI is passed to ExceptionHandler and yields null instead
        /// of an exception.
        /// </summary>
        private Uri GetFileUri(String fileSrc)
        {
            try
            {
                Uri uri = new Uri(fileSrc, UriKind.Absolute);
                return uri;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
                return null;
            }
        }

        private BitmapImage CreateBitmapSource(Uri uri)
        {
            try
            {
                BitmapImage bmpImg = new BitmapImage(uri);
                return bmpImg;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        protected void Image_OnDrop(object sender, DragEventArgs e)
        {
            // GetData returns null when the drop carries no file list, and the handler then only
            // resets the cursor.
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

            Cursor = Cursors.Wait;

            if (files == null)
            {
                Cursor = Cursors.Arrow;
                return;
            }
            foreach (string s in files)
            {
                // Each file is handled on its own, so one that fails to load is skipped and the
                // rest are still added.
                try
                {
                    HandleFile(s);
                    CurrentImageChanged();
                    Cursor = Cursors.Arrow;

                }
                catch (Exception)
                {
                    Cursor = Cursors.Arrow;
                    Mouse.OverrideCursor = null;
                }

            }

        }

        /// <summary>
        /// Re-encodes the decoded bitmap as JPEG, so PNG, GIF or TIFF input is stored as JPEG bytes
        /// and loses any transparency.
        /// </summary>
        private static byte[] ImageToByte(BitmapImage imageSource)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(imageSource));
            using (var ms = new MemoryStream())
            {
                encoder.Save(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Turns CurrentImage into a card in CurrentStackPanel and records it. Child 0 of the card
        /// is a GroupBox with the image and child 1 is a hidden remove button; the removal, drag
        /// and colour-sync code read Children[0] and rely on this order.
        /// </summary>
        private void CurrentImageChanged()
        {
            if (CurrentImage != null)
            {
                ImageElementList.Add(CurrentImage);
                var stackpan = new StackPanel();
                stackpan.Orientation = Orientation.Vertical;

                GroupBox gb = new GroupBox();

                CurrentImage.Width = 200;
                CurrentImage.Height = 200;

                RenderOptions.SetBitmapScalingMode(CurrentImage, BitmapScalingMode.HighQuality);
                gb.Content = CurrentImage;
                gb.Margin = new Thickness(0, 20, 0, 0);

                BitmapImage img = CurrentImage.Source as BitmapImage;
                String imgName = System.IO.Path.GetFileName(img.UriSource.LocalPath);

                System.Drawing.ImageConverter _imageConverter = new System.Drawing.ImageConverter();

                try
                {
                    byte[] imgData = ImageToByte(img);
                    // The item takes the colour selected at this moment, which is null when no
                    // colour is selected.
                    ImgItem item = new ImgItem(imgName, imgData, SelectedValorCategoria, CurrentImage);
                    ImgItemList.Add(item);
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                stackpan.Children.Add(gb);

                Button removeImage = new Button();
                removeImage.Content = "X";
                removeImage.Background = Brushes.DarkRed;
                removeImage.Width = 50;
                removeImage.Height = 50;
                // The negative top margin pulls the 50 by 50 button up over the top-right corner
                // of the 200-wide image above it.
                removeImage.Margin = new Thickness(165, -50, 0, 0);
                removeImage.Visibility = Visibility.Hidden;
                removeImage.Click += RemoveBtn_Click;
                stackpan.Children.Add(removeImage);

                stackpan.AllowDrop = true;
                stackpan.DragEnter += StackDragEnter;
                stackpan.DragLeave += StackDragLeave;
                stackpan.MouseMove += StackMouseMoveEvent;
                stackpan.Drop += StackDragDrop;

                stackpan.Margin = new Thickness(5);

                CurrentStackPanel.Children.Add(stackpan);

                // Both the GroupBox and the card carry the remove button in Tag: entering the
                // image shows it and leaving the card hides it.
                gb.Tag = removeImage;
                stackpan.Tag = removeImage;

                gb.MouseEnter += Group_MouseEnter;
                stackpan.MouseLeave += Stack_MouseLeave;

                // The header shows the zero-based position in the colour panel, the pixel size and
                // the colour code; for example, the third card of an 800 by 600 image reads 2 -
                // 800x600 followed by the code.
                gb.Header = String.Format("{0} - {1}x{2} - {3}", CurrentStackPanel.Children.IndexOf(stackpan),img.PixelWidth, img.PixelHeight, SelectedValorCategoria?.Codigo);

                CurrentImage = null;
            }
        }

        private void Stack_MouseLeave(object sender, MouseEventArgs e)
        {
            StackPanel sp = sender as StackPanel;
            Button btn = sp.Tag as Button;
            btn.Visibility = Visibility.Hidden;
        }

        private void Group_MouseEnter(object sender, MouseEventArgs e)
        {
            GroupBox gb = sender as GroupBox;
            Button btn = gb.Tag as Button;
            btn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Removes the card holding this button from its colour panel, drops the image from
        /// ImageElementList and removes its first matching item from ImgItemList.
        /// </summary>
        private void RemoveBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            StackPanel sp = btn.Parent as StackPanel;

            GroupBox gb = sp.Children[0] as GroupBox;
            Image image = gb.Content as Image;

            ImageElementList.Remove(image);


            ImgItem firstItem = ImgItemList.Where(x => x.Image == image).FirstOrDefault();
            ImgItemList.Remove(firstItem);

            StackPanel currentSP = sp.Parent as StackPanel;
            currentSP.Children.Remove(sp);
        }

        /// <summary>
        /// Starts a move drag with the card itself as the data, under the Serializable format that
        /// the drag handlers read back.
        /// </summary>
        private void StackMouseMoveEvent(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var stackPanel = sender as StackPanel;
                DataObject d = new DataObject(DataFormats.Serializable, stackPanel);

                DragDrop.DoDragDrop(stackPanel, d, DragDropEffects.Move);
            }
        }

        private void StackDragEnter(object sender, DragEventArgs e)
        {
            var stackPanel = sender as StackPanel;
            var draggedItem = e.Data.GetData(DataFormats.Serializable);
            // Only another card is highlighted as a target; the card itself, or data without a
            // card such as dropped files, gets no drop effect.
            if (stackPanel != draggedItem && draggedItem != null)
            {
                GroupBox gb = stackPanel.Children[0] as GroupBox;

                gb.Background = Brushes.Yellow;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void StackDragLeave(object sender, DragEventArgs e)
        {
            var stackPanel = sender as StackPanel;
            GroupBox gb = stackPanel.Children[0] as GroupBox;
            gb.Background = Brushes.Transparent;
        }

        private void StackDragDrop(object sender, DragEventArgs e)
        {
            // The as cast yields null for anything but a card, so file drops onto a card do
            // nothing here.
            StackPanel draggedItem = e.Data.GetData(DataFormats.Serializable) as StackPanel;
            if (draggedItem != null)
            {
                StackPanel dragTarget = sender as StackPanel;
                GroupBox gb = dragTarget.Children[0] as GroupBox;
                gb.Background = Brushes.Transparent;
                ChangeOrders(draggedItem, dragTarget);
            }

        }

        /// <summary>
        /// Swaps two cards on screen together with their two entries in ImgItemList.
        /// </summary>
        private void ChangeOrders(StackPanel firstChild, StackPanel secondChild)
        {
            StackPanel firstParent = firstChild.Parent as StackPanel;
            StackPanel secondParent = secondChild.Parent as StackPanel;

            if (firstParent == secondParent)
            {
                int firstIndex = firstParent.Children.IndexOf(firstChild);
                int secondIndex = firstParent.Children.IndexOf(secondChild);

                // Dropping a card on itself leaves everything unchanged.
                if (firstIndex == secondIndex)
                    return;

                // Both cards are removed before inserting, so the indices apply to the shrunk
                // list. Example: A,B,C,D,E with B at 1 and D at 3 leaves A,C,E; inserting D at 1
                // gives A,D,C,E and B at 3 gives A,D,C,B,E. Passing the arguments the other way
                // round takes the else branch and gives the same result.
                firstParent.Children.Remove(firstChild);
                firstParent.Children.Remove(secondChild);

                if (firstIndex < secondIndex)
                {
                    firstParent.Children.Insert(firstIndex, secondChild);
                    firstParent.Children.Insert(secondIndex, firstChild);
                }
                else
                {
                    firstParent.Children.Insert(secondIndex, firstChild);
                    firstParent.Children.Insert(firstIndex, secondChild);
                }


                GroupBox firstgrpbox = firstChild.Children[0] as GroupBox;
                Image firstimg = firstgrpbox.Content as Image;
                GroupBox secondgrpbox = secondChild.Children[0] as GroupBox;
                Image secondimg = secondgrpbox.Content as Image;


                ImgItem firstItem = ImgItemList.Where(x => x.Image == firstimg).FirstOrDefault();
                ImgItem secondItem = ImgItemList.Where(x => x.Image == secondimg).FirstOrDefault();

                int firstItemIndex = ImgItemList.IndexOf(firstItem);
                int secondItemIndex = ImgItemList.IndexOf(secondItem);

                // Swapping the list entries keeps GetImageOrder in step with the new on-screen
                // order.
                ImgItem savedItem = ImgItemList[firstItemIndex];
                ImgItemList[firstItemIndex] = ImgItemList[secondItemIndex];
                ImgItemList[secondItemIndex] = savedItem;


                // Only the two moved cards are renumbered, since the others keep their positions.
                firstgrpbox.Header = String.Format("{0} - {1}x{2} - {3}", firstParent.Children.IndexOf(firstChild), (firstimg.Source as BitmapImage).PixelWidth, (firstimg.Source as BitmapImage).PixelHeight, SelectedValorCategoria?.Codigo);
                secondgrpbox.Header = String.Format("{0} - {1}x{2} - {3}", firstParent.Children.IndexOf(secondChild), (secondimg.Source as BitmapImage).PixelWidth, (secondimg.Source as BitmapImage).PixelHeight, SelectedValorCategoria?.Codigo);
            }
            else
            {
                // Panels of different colours swap places, and their items swap order and colour
                // with them, so what is saved matches what is shown.
                int firstIndex = firstParent.Children.IndexOf(firstChild);
                int secondIndex = secondParent.Children.IndexOf(secondChild);
                firstParent.Children.Remove(firstChild);
                secondParent.Children.Remove(secondChild);

                firstParent.Children.Insert(firstIndex, secondChild);
                secondParent.Children.Insert(secondIndex, firstChild);

                int firstItemIndex = ImgItemList.FindIndex(x => x.Image == (firstChild.Children[0] as GroupBox).Content as Image);
                int secondItemIndex = ImgItemList.FindIndex(x => x.Image == (secondChild.Children[0] as GroupBox).Content as Image);
                ImgItem firstItem = ImgItemList[firstItemIndex];
                ImgItem secondItem = ImgItemList[secondItemIndex];
                ImgItemList[firstItemIndex] = secondItem;
                ImgItemList[secondItemIndex] = firstItem;
                ValorCategoria firstCategory = firstItem.Category;
                firstItem.Category = secondItem.Category;
                secondItem.Category = firstCategory;
            }
        }

        /// <summary>
        /// Opening the tooltip on every move with mouse placement makes the hint follow the pointer
        /// over the group box.
        /// </summary>
        private void MainGroupBox_MouseMove(object sender, MouseEventArgs e)
        {
            MainToolTip.Placement = PlacementMode.Mouse;
            MainToolTip.IsOpen = true;

        }

        private void MainGroupBox_MouseLeave(object sender, MouseEventArgs e)
        {
            MainToolTip.IsOpen = false;
        }

        /// <summary>
        /// Shows every colour's panel side by side in dictionary order and clears the selected
        /// colour. New images added in this view go to the first dictionary entry with no colour.
        /// </summary>
        private void btnSeeAllClick(object sender, RoutedEventArgs e)
        {
            StackPanel allStackPanel = new StackPanel();
            allStackPanel.Orientation = Orientation.Horizontal;
            ClearColorButtonsBorder();
            // A panel can have only one parent, so the main area is emptied before the colour
            // panels are added to it.
            MainStackPanel.Children.Clear();
            txtBoxColor.Text = "";
            SelectedValorCategoria = null;
            foreach (var valorCatStackPan in StackValorDictionary)
            {
                StackPanel currentValorPanel = valorCatStackPan.Value;
                MainStackPanel.Children.Add(currentValorPanel);
            }

            CurrentStackPanel = StackValorDictionary.ElementAt(0).Value;
        }

        private void AddImage_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            this.Cursor = Cursors.Wait;

            // The All Files entry lets any file through; such files still go through HandleFile
            // and its error message.
            dlg.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.gif;*.tif;|All Files | *.*";

            dlg.Multiselect = true;
            bool? result = dlg.ShowDialog();

            if (result == true)
            {
                string[] imgsPath = dlg.FileNames;

                // Files are loaded and appended in the dialog's order, each through HandleFile and
                // then CurrentImageChanged.
                foreach (var path in imgsPath)
                {
                    HandleFile(path);
                    CurrentImageChanged();
                }
            }
            this.Cursor = Cursors.Arrow;
        }
    }
}
