using System;
using System.Windows.Forms;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Reports
{
    /// <summary>
    /// The report layout editor: name, type and the layout's definition. Saving hands the layout to
    /// the caller's save action (create is true for a new one); a built-in layout is saved as a new copy.
    /// </summary>
    public partial class EUDesignerRibbon : Form
    {
        readonly IReporteLayout _origen;
        readonly Action<ReporteLayout, bool> _save;
        readonly TextBox _nombre = new TextBox { Dock = DockStyle.Top };
        readonly ComboBox _tipo = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        readonly TextBox _layout = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, AcceptsTab = true, WordWrap = false };
        ReporteLayout _editado;

        public EUDesignerRibbon(IReporteLayout report, Action<ReporteLayout, bool> save)
        {
            _origen = report;
            _save = save;
            Text = "Editor de reportes";
            Width = 900;
            Height = 650;
            _tipo.DataSource = Enum.GetValues(typeof(TipoReporte));
            var guardar = new Button { Text = "Guardar", Dock = DockStyle.Bottom, Height = 30 };
            guardar.Click += (s, e) => Guardar();
            Controls.Add(_layout);
            Controls.Add(guardar);
            Controls.Add(_tipo);
            Controls.Add(_nombre);
        }

        /// <summary>Shows the layout given (or an empty one) in the editor.</summary>
        public void OpenReport()
        {
            _editado = _origen as ReporteLayout;
            _nombre.Text = _origen?.Nombre ?? "";
            _tipo.SelectedItem = _origen?.TipoReporte ?? TipoReporte.Generico;
            _layout.Text = _origen?.Layout ?? "";
        }

        void Guardar()
        {
            if (string.IsNullOrWhiteSpace(_nombre.Text))
            {
                MessageBox.Show(this, string.Format(Commons.Properties.Messages.Validation_Empty, "Nombre"), Text);
                return;
            }
            bool crear = _editado == null || _editado.ID == 0;
            var r = _editado ?? new ReporteLayout();
            r.Nombre = _nombre.Text.Trim();
            r.TipoReporte = (TipoReporte)_tipo.SelectedItem;
            r.Layout = _layout.Text;
            _save(r, crear);
            _editado = r;
        }
    }
}
