/*
 * Test window that binds its counters to itself; each button adds to a counter and pushes the new
 * value into its TextBlock by refreshing that binding by hand.
 */
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Tests
{
    public partial class ServiceTest : Window
    {
        public int Instancias { get; set; }
        public int Llamados { get; set; }

        public ServiceTest()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void btnNuevaInstancia_Click(object sender, RoutedEventArgs e)
        {
            Instancias += 1;
            // Instancias raises no change notification, so without UpdateTarget the TextBlock
            // would keep showing the old count.
            txtInstancias.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
        }

        private void btnNuevoLlamado_Click(object sender, RoutedEventArgs e)
        {
            // Empty or non-numeric text does nothing; zero or a negative number skips the
            // loop.
            int count;
            if (!int.TryParse(cantNuevoLlamado.Text, out count)) return;
            for (int i = 0; i < count; i++)
            {
                Llamados += 1;
                // The refresh runs once per increment, so a count of 5 updates the text five
                // times.
                txtLlamados.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
            }
        }
    }
}
