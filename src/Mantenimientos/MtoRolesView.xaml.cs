/*
 * Code-behind for a role maintenance view that shows a DataTable in the GridData grid.
 */
using System.Data;
using System.Windows.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;

namespace BeldeVik.Mantenimientos
{
	public partial class MtoRolesView : CasoUso
	{
        #region Constructors
        public MtoRolesView()
		{
			InitializeComponent();
			
		}

        public MtoRolesView(IIPointApp app) : base(app)
        {
            InitializeComponent();
        }
        #endregion

        public void SetData(DataTable data)
        {
            GridData.ItemsSource = data;
            // Sorts the grid by its first column and then refreshes it; a grid with no columns
            // throws here.
            GridData.Columns[0].SortIndex = 0;
            GridData.RefreshData();            
        }
    }
}
