using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IPoint.Common.BL.Utils;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.UI.Properties;
using IPoint.Commons.Utils;
using IPoint.Entities;
using Microsoft.Win32;

namespace IPoint.Commons.UI.Configuracion
{
    /// <summary>The image library of one category: load, rename, delete, and (as a picker) choose one.</summary>
    public class MtoImagenes : MtoBasico<Imagen>
    {
        readonly CategoriaImagen _categoria;
        readonly QueryHelper _callerQuery;
        readonly bool _seleccion;
        Image _preview;
        Button _select;

        /// <param name="orden">Passed by the callers as given; it does not change the library shown.</param>
        public MtoImagenes(IIPointApp app, bool seleccion, CategoriaImagen categoria, QueryHelper queryHelper, int orden = 0) : base(app)
        {
            _seleccion = seleccion;
            _categoria = categoria;
            _callerQuery = queryHelper;
            _select.Visibility = seleccion ? Visibility.Visible : Visibility.Collapsed;
            Titulo = Labels.MtoImagenes_Title;
        }

        /// <summary>The image chosen in picker mode.</summary>
        public Imagen SelectedItem { get; private set; }

        /// <summary>The images chosen in picker mode.</summary>
        public List<ImagenSelectionData> SelectedItems { get; } = new List<ImagenSelectionData>();

        protected override InitParams Initialize()
        {
            _preview = new Image { MaxHeight = 300, MaxWidth = 400, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 8, 0, 8) };
            var nombre = new TextBox { Width = 260, HorizontalAlignment = HorizontalAlignment.Left };
            nombre.SetBinding(TextBox.TextProperty, new Binding("Actual.Nombre") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            var load = new Button { Content = Labels.MtoImagenes_Cargar, HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(8, 2, 8, 2) };
            load.Click += (s, e) => Load();
            _select = new Button { Content = Labels.MtoImagenes_Seleccionar, HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(0, 12, 0, 0) };
            _select.Click += (s, e) => Choose();
            var form = new StackPanel();
            form.Children.Add(new TextBlock { Text = Labels.Selection_Nombre });
            form.Children.Add(nombre);
            form.Children.Add(_preview);
            form.Children.Add(load);
            var control = new MtoBasicoControl { CenterContent = form };
            var root = new DockPanel();
            DockPanel.SetDock(_select, Dock.Bottom);
            root.Children.Add(_select);
            root.Children.Add(control);
            Content = root;
            return new InitParams { ControlBasico = control, CanRemove = true };
        }

        protected override List<Imagen> NewItemList() =>
            Facade.GetAllObject<Imagen>(_callerQuery ?? _QueryHelper, true).Where(x => x.Categoria == _categoria).OrderBy(x => x.Nombre).ToList();

        public override object NewItem() => new Imagen { Categoria = _categoria };

        protected override void SaveEntity(Imagen e, WaitCursorHelper wait) => Facade.SaveObject(e, _callerQuery ?? _QueryHelper);

        protected override void DeleteEntity(Imagen e, WaitCursorHelper wait) => Facade.DeleteObject(e, _callerQuery ?? _QueryHelper);

        public override void ActualChanged()
        {
            base.ActualChanged();
            _preview.Source = ImageHelper.ToBitmapSource(Actual?.Image);
        }

        public override void UpdateControls()
        {
            base.UpdateControls();
            _select.IsEnabled = State == EditState.NONE && Actual != null && Actual.ID != 0;
        }

        void Load()
        {
            try
            {
                var dialog = new OpenFileDialog { Filter = Labels.MtoImagenes_Filtro };
                if (Actual == null || dialog.ShowDialog(ContainerWindow) != true) return;
                Actual.Image = File.ReadAllBytes(dialog.FileName);
                if (string.IsNullOrWhiteSpace(Actual.Nombre)) Actual.Nombre = Path.GetFileNameWithoutExtension(dialog.FileName);
                _preview.Source = ImageHelper.ToBitmapSource(Actual.Image);
                RaiseActualChanged();
                SetModified(_preview);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void Choose()
        {
            if (!_seleccion || Actual == null || Actual.ID == 0) return;
            SelectedItem = Actual;
            SelectedItems.Clear();
            SelectedItems.Add(new ImagenSelectionData { ID = Actual.ID, Nombre = Actual.Nombre, Img = Actual.Img, Thumbnail = Actual.Thumbnail });
            CasoResult = true;
            Close();
        }
    }
}
