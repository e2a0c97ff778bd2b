using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IPoint.Common.BL;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Controls
{
    /// <summary>
    /// A customer filter: the user types a document or a name and presses Enter; one match is taken,
    /// several are offered in a list. The clear button empties it.
    /// </summary>
    public partial class ClienteSelctionEdit : UserControl
    {
        readonly TextBox _text = new TextBox { MinWidth = 160 };
        CasoUso _owner;
        ClienteRetail _cliente;

        public ClienteSelctionEdit()
        {
            var clear = new Button { Content = "X", Width = 22, Margin = new Thickness(2, 0, 0, 0) };
            clear.Click += (s, e) => ClienteRetail = null;
            _text.KeyDown += (s, e) => { if (e.Key == Key.Enter) { Buscar(); e.Handled = true; } };
            var panel = new DockPanel();
            DockPanel.SetDock(clear, Dock.Right);
            panel.Children.Add(clear);
            panel.Children.Add(_text);
            Content = panel;
        }

        public event Action ClienteChanged;

        /// <summary>
        /// The kinds of customer offered: IPoint.Entities.TipoCliente values search registered retail customers,
        /// IPoint.Commons.UI.Controls.TipoCliente values search customer entities (Cliente).
        /// </summary>
        public Array ClientesMostrados { get; set; }

        public ClienteRetail ClienteRetail
        {
            get => _cliente;
            set
            {
                _cliente = value;
                _text.Text = value?.NombreApellido ?? "";
                ClienteChanged?.Invoke();
            }
        }

        /// <summary>Ties the control to the screen whose facade it searches with, and empties it.</summary>
        public void Init(CasoUso owner)
        {
            _owner = owner;
            ClienteRetail = null;
        }

        CommonFacade Facade => _owner?.Facade;

        void Buscar()
        {
            try
            {
                if (Facade == null) return;
                if (ClientesMostrados is TipoCliente[]) { BuscarCliente(); return; }
                if (string.IsNullOrWhiteSpace(_text.Text)) { ClienteRetail = null; return; }
                var found = Facade.GetClientesRetail(_text.Text);
                if (found.Count <= 1) { ClienteRetail = found.FirstOrDefault(); return; }
                const string campo = "Cliente";
                var popup = new MessageInputPopup(campo, null, true, true);
                popup.AddComboField(campo, null, true, found, nameof(Entities.ClienteRetail.NombreApellido));
                if (popup.ShowWindowDialog() == true) ClienteRetail = (ClienteRetail)popup.GetFieldValue(campo);
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }
    }
}
