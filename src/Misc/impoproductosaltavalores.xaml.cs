/*
 * Lists values found missing during a product import and records whether the user wants to create
 * them, ignore them or cancel. The caller fills the window through one of the three Load methods.
 * Each one sets Titulo and Valores, binds the grid straight to the list and raises PropertyChanged
 * so bound elements refresh. Only LoadTalles sets EsAltaTalles. Each button stores the choice in
 * Resultado and closes the window: true to create, false to ignore, null to cancel.
 */
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for ImpoProductosAltaValores.xaml
    /// </summary>
    public partial class ImpoProductosAltaValores : Window, INotifyPropertyChanged
    {
        public string Titulo { get; set; }
        /// <summary>
        /// The list last loaded; the grid's ItemsSource is set to the same list directly.
        /// </summary>
        public List<ImportProductos.Values> Valores;
        public bool EsAltaTalles { get; set; }

        /// <summary>
        /// Stays null unless a button sets it, so closing the window any other way reads the same
        /// as cancel.
        /// </summary>
        public bool? Resultado;

        public event PropertyChangedEventHandler PropertyChanged;

        public ImpoProductosAltaValores()
        {
            // Nothing resets this to false, so once LoadTalles has run it stays true on this
            // instance.
            EsAltaTalles = false;
            InitializeComponent();
            // The window is its own DataContext, so the bindings read Titulo, Valores and
            // EsAltaTalles from these members.
            DataContext = this;
        }

        public void LoadTemporadas(List<ImportProductos.Values> pValores)
        {
            Titulo = "Temporadas no Encontradas";
            Valores = pValores;
            GrdData.ItemsSource = pValores;

            OnPropertyChanged("Titulo");
            OnPropertyChanged("Valores");
        }

        public void LoadTalles(List<ImportProductos.Values> pValores)
        {
            EsAltaTalles = true;
            Titulo = "Talles no Encontrados";
            Valores = pValores;
            GrdData.ItemsSource = pValores;

            OnPropertyChanged("Titulo");
            OnPropertyChanged("Valores");
            OnPropertyChanged("EsAltaTalles");
        }

        public void LoadProveedores(List<ImportProductos.Values> pValores)
        {
            Titulo = "Proveedores no Encontrados";
            Valores = pValores;
            GrdData.ItemsSource = pValores;
            OnPropertyChanged("Titulo");
            OnPropertyChanged("Valores");
        }

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null reference.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private void BtnCrearDatos_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wch = new WaitCursorHelper(this))
                {
                    // Set before Close so the value is in place when the caller reads it after the
                    // window closes.
                    Resultado = true;
                    Close();
                }
            }
            catch (System.Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        private void BtnIgnorar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wch = new WaitCursorHelper(this))
                {
                    // False means the values were seen but none should be created, unlike cancel.
                    Resultado = false;
                    Close();
                }
            }
            catch (System.Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wch = new WaitCursorHelper(this))
                {
                    // Null separates cancel from ignore, which sets false.
                    Resultado = null;
                    Close();
                }
            }
            catch (System.Exception exception)
            {
                ExceptionHandler.HandleException(exception, this);
            }
        }
    }
}
