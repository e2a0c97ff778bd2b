/*
 * A modal dialog that collects a campaign name and an HsmTemplate before a campaign is sent. It
 * also shows how many clients have a mobile number and will be sent to, and how many will be
 * skipped. The caller reads NombreCampania and HSMSeleccionado after the dialog returns true.
 */
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Entities.PresentationModelDefinitions.Sailbot;
using System;
using System.Collections.Generic;
using System.Windows;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for EnvioCampaniaWppPopup.xaml
    /// </summary>
    public partial class EnvioCampaniaWppPopup : Window
    {
        public String NombreCampania { get; private set; }
        public HsmTemplate HSMSeleccionado { get; private set; }

        public EnvioCampaniaWppPopup( List<HsmTemplate> hsmTemplates, int cantidadClientesEnviados, int cantidadClientesNoEnviados)
        {
            InitializeComponent();
            this.LblClientesEnviados.Text = $"Clientes a enviar Campaña (con celular): {cantidadClientesEnviados}";
            this.LblClientesNoEnviados.Text = $"Clientes ignorados por falta de celular:  {cantidadClientesNoEnviados}";
            this.CmbHSM.ItemsSource = hsmTemplates;
        }

        private void BtnAceptar_Click(object sender, RoutedEventArgs e)
        {
            this.NombreCampania = this.TxtNombreCampania.Text;
            this.HSMSeleccionado = this.CmbHSM.SelectedItem as HsmTemplate;

            // If the name is blank or whitespace, or no template is selected, the dialog stays
            // open with a message, but the properties keep whatever was read.
            if (String.IsNullOrWhiteSpace(this.NombreCampania) || this.HSMSeleccionado == null)
            {
                MessageHandler.ShowInformationMessage(null, "Debe completar todos los campos antes de proceder.");
                return;
            }
            this.DialogResult = true;
            Close();
        }

        private void BtnCancelar_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }
    }
}
