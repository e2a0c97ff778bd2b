/*
 * Modal dialog that takes its owner window when it can be assigned, exposes Descripcion to its own
 * bindings, and reports acceptance through DialogResult.
 */
using IPoint.Commons.UI;
using IPoint.Commons.Utils;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Misc
{
    public partial class CancelValePopup : Window
    {
        private CancelValePopup()
        {
            InitializeComponent();
        }

        public CancelValePopup(Window owner) : this()
        {
            try
            {
                this.Owner = owner;
            }
            catch
            {
                /* El owner no es válido*/
            }

            // Bindings then resolve against this window's own properties, such as Descripcion.
            this.DataContext = this;

            UIHelper.FocusFirstEnabledControl(ValidationContainer);
        }

        public string Descripcion { get; set; }

        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // WPF throws if the window was not opened with ShowDialog, so that failure reaches
                // the handler below.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this, null);
            }
        }
    }
}
