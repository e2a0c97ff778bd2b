using System.Collections.Generic;
using IPoint.Commons.UI.Util;

namespace BeldeVik.Tests
{
    public partial class GridTest
    {

        /// <summary>
        /// Both grids get the same list instance, so they show the same four row objects, and
        /// GridTestData raises no change notifications when a cell is edited.
        /// </summary>
        public GridTest()
        {
            this.InitializeComponent();

            List<GridTestData> list = new List<GridTestData>
            {
                new GridTestData { Column1 = "11", Column2 = "21", Column3 = "31"},
                new GridTestData { Column1 = "12", Column2 = "22", Column3 = "32"},
                new GridTestData { Column1 = "13", Column2 = "23", Column3 = "33"},
                new GridTestData { Column1 = "14", Column2 = "24", Column3 = "34"},
            };
            this.GridTestCtrlCanChange.ItemsSource = list;
            this.GridTestCtrlCantChange.ItemsSource = list;
        }

        /// <summary>
        /// Button1 and Button2 differ only in the second argument on the first grid; Button3 and
        /// Button4 do the same on the second grid with the third argument false.
        /// </summary>
        private void Button1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GridControlHelper.SetGridControlReadOnly(GridTestCtrlCanChange, true, true);
        }

        private void Button2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GridControlHelper.SetGridControlReadOnly(GridTestCtrlCanChange, false, true);
        }

        private void Button3_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GridControlHelper.SetGridControlReadOnly(GridTestCtrlCantChange, true, false);
        }

        private void Button4_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GridControlHelper.SetGridControlReadOnly(GridTestCtrlCantChange, false, false);
        }
    }
}
