/*
 * A window that lists in a grid the authorizations loaded for one document ID through its own
 * CommonFacade, with a button that closes it.
 */
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Common.BL;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for GridDescuentos.xaml
    /// </summary>
    public partial class GridDescuentos : Window
    {
        public CommonFacade Facade = new CommonFacade();
        List<AutorizacionSelectionData> lsAut = new List<AutorizacionSelectionData>();
        public GridDescuentos(Int64 idDocumento)
        {
            // The load runs before InitializeComponent, so if it throws, the constructor fails and
            // no window is created.
            lsAut = Facade.GetAutorizacionesFactura(idDocumento);
            InitializeComponent();
            AutGrid.ItemsSource = lsAut;
        }

        private void BTNCerrar(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
