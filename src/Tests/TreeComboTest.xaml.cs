/*
 * Test window that builds a fixed tree of sample items and feeds it to a tree combo control.
 * Top-level ItemA nodes hold SubItemB lists, and SubItemB nodes can nest further through Subitems.
 * The window is its own DataContext and implements INotifyPropertyChanged, so a button can put a
 * random node into Selected and announce it, while the combo's selection event shows a message
 * with Selected and the new value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.Utils;

namespace BeldeVik.Tests
{
    public partial class TreeComboTest : Window, INotifyPropertyChanged
    {
        private List<ItemA> List;

        public TreeComboTest()
        {
            #region init
            ItemA itema = new ItemA() { Name = "item1" };

            SubItemB subitemb11 = new SubItemB() { Name = "subitem11" };
            SubItemB subitemb111 = new SubItemB() { Name = "subitem111" };
            SubItemB subitemb112 = new SubItemB() { Name = "subitem112" };

            subitemb11.Subitems = new List<SubItemB>() { subitemb111, subitemb112 };

            SubItemB subitemb12 = new SubItemB() { Name = "subitem12" };
            SubItemB subitemb121 = new SubItemB() { Name = "subitem121" };
            SubItemB subitemb122 = new SubItemB() { Name = "subitem122" };

            subitemb12.Subitems = new List<SubItemB>() { subitemb121, subitemb122 };

            SubItemB subitemb13 = new SubItemB() { Name = "subitem13" };
            SubItemB subitemb131 = new SubItemB() { Name = "subitem131" };
            SubItemB subitemb132 = new SubItemB() { Name = "subitem132" };
            subitemb13.Subitems = new List<SubItemB>() { subitemb131, subitemb132 };


            itema.Items = new List<SubItemB>() { subitemb11, subitemb12, subitemb13 };



            ItemA itema2 = new ItemA() { Name = "item2" };
            SubItemB subitemb21 = new SubItemB() { Name = "subitem21" };
            SubItemB subitemb22 = new SubItemB() { Name = "subitem22" };
            SubItemB subitemb23 = new SubItemB() { Name = "subitem23" };
            itema2.Items = new List<SubItemB>() { subitemb21, subitemb22, subitemb23 };


            ItemA itema3 = new ItemA() { Name = "item3" };
            SubItemB subitemb31 = new SubItemB() { Name = "subitem31" };
            SubItemB subitemb32 = new SubItemB() { Name = "subitem32" };
            SubItemB subitemb33 = new SubItemB() { Name = "subitem33" };
            itema3.Items = new List<SubItemB>() { subitemb31, subitemb32, subitemb33 };


            // The tree has three top-level items; only item1 has a third level, each of its three
            // children holding two grandchildren.
            List = new List<ItemA>() { itema, itema2, itema3 };
            #endregion

            this.InitializeComponent();
            // ItemsSource is set after InitializeComponent because the combo field is only
            // assigned once the XAML is loaded.
            combo.ItemsSource = List;

            this.DataContext = this;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        void combo_SelectedItemChanged(object sender, SelectedItemChangeEventArgs e)
        {
            try
            {
                using (WaitCursorHelper waitCursor = new WaitCursorHelper(this))
                {
                    // Selected is still null until the button has been clicked, and string.Format
                    // prints a null argument as empty text.
                    string mess = string.Format("selected: {0} -- new value: {1}", this.Selected, e.NewValue);
                    MessageHandler.ShowInformationMessage(this, mess, waitCursor);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        public object Selected { get; set; }

        /// <summary>
        /// Name is returned by ToString, so formatting an item, as the selection message does,
        /// prints its Name.
        /// </summary>
        public class ItemA
        {
            public string Name { get; set; }
            public List<SubItemB> Items { get; set; }
            public override string ToString()
            {
                return Name;
            }
        }
        public class SubItemB
        {
            public string Name { get; set; }
            public List<SubItemB> Subitems { get; set; }
            public override string ToString()
            {
                return Name;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var rand = new Random(DateTime.Now.Millisecond);
            // Next(n) returns 0 to n-1, so with three top-level items the index is 0, 1 or 2, and
            // the chosen node is always a second-level SubItemB, never a third-level one.
            var itema = List[rand.Next(List.Count)];
            Selected = itema.Items[rand.Next(itema.Items.Count)];
            // Selected is a plain auto-property, so this explicit event is what tells bindings on
            // Selected to read it again.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected)));
        }



        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
