/*
 * Draws and drives the add-product wizard's step indicator, which shows one circle and one label
 * per step. The circles and labels sit in two parallel lists in the same step order, so a position
 * in either list is the same step ID. The wizard calls ChangeCurrentStatus to highlight the active
 * step and UpdateDisabledStatus to grey out steps that do not apply. A click on an enabled circle
 * or label sends its index back to MainWizard to switch steps. Disabled state is not stored
 * anywhere: it is read back from whether a circle's Background or a label's Foreground is the
 * shared Brushes.DarkGray instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BeldeVik.Wizzard.Products.AddProduct
{
    /// <summary>
    /// Interaction logic for AddProductStatus.xaml
    /// </summary>
    public partial class AddProductStatus : UserControl
    {

        List<Border> CircleList { get; set; }
        public Ediciones.Productos.AddProductWizzard MainWizard { get; set; }
        int CurrentStatusID { get; set; }
        List<Label> LabelList { get; set; }

        public AddProductStatus()
        {
            InitializeComponent();
            // Both lists are built after InitializeComponent because they hold the named elements
            // it creates.
            InitializeCirceList();
            InitializeLabelList();
        }

        private void InitializeLabelList()
        {
            // Labels go in the same order as CircleList, so a step's label and circle have the
            // same index, and either index is that step's ID.
            LabelList = new List<Label>();
            this.LabelList.Add(this.CatLabel);
            this.LabelList.Add(this.DescLabel);
            this.LabelList.Add(this.CostLabel);
            this.LabelList.Add(this.ColorsLabel);
            this.LabelList.Add(this.MediaLabel);
            this.LabelList.Add(this.StockLabel);
            this.LabelList.Add(this.WebCategoriesLabel);
        }

        /// <summary>
        /// Resets every circle to White, then paints the one at userControlIndex with the highlight
        /// colour. An index outside 0..6 throws ArgumentOutOfRangeException after the reset has
        /// already run. Greyed circles turn White here too, so UpdateDisabledStatus has to run
        /// afterwards to grey them again.
        /// </summary>
        public void ChangeCurrentStatus(int userControlIndex)
        {
            this.CircleList.ForEach(x => x.Background = Brushes.White);
            this.CircleList[userControlIndex].Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#2196F3");
            CurrentStatusID = userControlIndex;
        }

        /// <summary>
        /// Only the colors, stock and web categories steps can be disabled, each by its own flag.
        /// True gives a light circle and a black label; false gives DarkGray for both. A circle
        /// that already has the highlight colour is left as it is, so the active step stays blue
        /// even when its flag is false; labels are always recoloured.
        /// </summary>
        public void UpdateDisabledStatus(bool requiereTalleria, bool webChannelsEnabled, bool stockChanges)
        {
            var greyTone = requiereTalleria ? (SolidColorBrush)new BrushConverter().ConvertFrom("#FAFAFA") : Brushes.DarkGray;
            var webTone = webChannelsEnabled ? (SolidColorBrush)new BrushConverter().ConvertFrom("#FAFAFA") : Brushes.DarkGray;
            var stockTone = stockChanges ? (SolidColorBrush)new BrushConverter().ConvertFrom("#FAFAFA") : Brushes.DarkGray;

            var textColor = requiereTalleria ? Brushes.Black : Brushes.DarkGray;
            var webColor = webChannelsEnabled ? Brushes.Black : Brushes.DarkGray;
            var stockColor = stockChanges ? Brushes.Black : Brushes.DarkGray;
            // Brushes are compared by ToString because the highlight brush from
            // ChangeCurrentStatus is a different instance from the one built here, though both
            // give the same colour text.
            if (this.ColorsCircle.Background.ToString() != ((SolidColorBrush)new BrushConverter().ConvertFrom("#2196F3")).ToString())
            {
                this.ColorsCircle.Background = greyTone;
            }
            this.ColorsLabel.Foreground = textColor;
            this.WebCategoriesLabel.Foreground = webColor;
            this.StockLabel.Foreground = stockColor;
            if (this.WebCategoriesCircle.Background.ToString() != ((SolidColorBrush)new BrushConverter().ConvertFrom("#2196F3")).ToString())
            {
                this.WebCategoriesCircle.Background = webTone;
            }
            if (this.StockCircle.Background.ToString() != ((SolidColorBrush)new BrushConverter().ConvertFrom("#2196F3")).ToString())
            {
                this.StockCircle.Background = stockTone;
            }
        }

        private void InitializeCirceList()
        {
            CircleList = new List<Border>();
            CircleList.Add(this.CatCircle);
            CircleList.Add(this.DescCircle);
            CircleList.Add(this.CostCircle);
            CircleList.Add(this.ColorsCircle);
            CircleList.Add(this.MediaCircle);
            CircleList.Add(this.StockCircle);
            CircleList.Add(this.WebCategoriesCircle);
        }

        private void GenerateLines()
        {
            if (this.CatCircle.IsVisible && this.DescCircle.IsVisible)
            {
                var tmpParent = CatCircle.PointToScreen(new Point(0, 0));
                var tmpChild = DescCircle.PointToScreen(new Point(0, 0));
                var tmpLine = new Line();
                tmpLine.X1 = tmpParent.X;
                tmpLine.Y1 = tmpParent.Y;
                tmpLine.X2 = tmpChild.X;
                tmpLine.Y2 = tmpChild.Y;
                tmpLine.Stroke = Brushes.Black;
                tmpLine.Visibility = Visibility.Visible;
                this.MainStackPanel.Children.Add(tmpLine);
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void Circles_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var border = sender as Border;
            // The reference comparison with Brushes.DarkGray works because UpdateDisabledStatus
            // assigns that exact instance; a circle painted any other grey counts as enabled.
            if (border.Background != Brushes.DarkGray)
            {
                border.Cursor = Cursors.Hand;
            }
            else
            {
                border.Cursor = Cursors.No;
            }
        }

        private void Circles_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((sender as System.Windows.Controls.Border).Background != Brushes.DarkGray)
            {
                // IndexOf gives the step ID; -1 means the sender is not one of the seven listed
                // circles, and nothing happens.
                var selectedIndex = CircleList.IndexOf((sender as Border));
                if (selectedIndex != -1)
                {
                    this.MainWizard.SetCurrentUserControlID(selectedIndex);
                    this.MainWizard.UpdateCurrentUserControl(true);
                }
            }
            
        }

        private void Labels_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var lbl = sender as Label;
            // Same rule as for circles: a label counts as disabled only while its Foreground is
            // the Brushes.DarkGray instance.
            if (lbl.Foreground != Brushes.DarkGray)
            {
                lbl.Cursor = Cursors.Hand;
            }
            else
            {
                lbl.Cursor = Cursors.No;
            }
        }

        private void Labels_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((sender as Label).Foreground != Brushes.DarkGray)
            {
                // This works because LabelList follows CircleList's order, so clicking a label
                // selects the same step as clicking its circle.
                var selectedIndex = LabelList.IndexOf((sender as Label));
                if (selectedIndex != -1)
                {
                    this.MainWizard.SetCurrentUserControlID(selectedIndex);
                    this.MainWizard.UpdateCurrentUserControl(true);
                }
            }
            
        }
    }
}
