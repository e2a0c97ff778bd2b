/*
 * A modal window in which a click on either radio button enables the Confirm button. Confirm or
 * Later stores the answer in a private flag, sets DialogResult and closes the window, and the
 * caller reads the flag through UserAcceptedPopup once ShowDialog has returned.
 */
using System.Windows;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for BeldeVikSetupInstall.xaml
    /// </summary>
    public partial class BeldeVikSetupInstall : Window
    {

		public BeldeVikSetupInstall()
        {
            InitializeComponent();
        }

		private bool HasUserAcceptedPopup { get; set; }

		public bool UserAcceptedPopup()
        {
			return this.HasUserAcceptedPopup;
        }

        private void rdioButtonAccept_Click(object sender, RoutedEventArgs e)
        {
			this.ConfirmButton.IsEnabled = true;
		}

        private void rdioButtonDenied_Click(object sender, RoutedEventArgs e)
        {
			this.ConfirmButton.IsEnabled = true;
		}

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
			this.HasUserAcceptedPopup = true;
			// WPF only lets DialogResult be set on a window shown with ShowDialog, and the value
			// set here becomes that call's return value.
			DialogResult = true;
			this.Close();
		}

		private void LaterButton_Click(object sender, RoutedEventArgs e)
		{
			this.HasUserAcceptedPopup = false;
			DialogResult = false;
			this.Close();
		}

	}
}
