using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using IPoint.Entities;

namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class EntityEditForm<T>
    {
        List<DatoXValor> _datosX;
        bool _canDelete = true;

        /// <summary>Whether the form offers deleting (shows its delete button); applied again once loaded.</summary>
        protected bool CanDelete
        {
            get => _canDelete;
            set
            {
                _canDelete = value;
                if (DeleteButton != null) DeleteButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                else Loaded += (s, e) => { if (DeleteButton != null) DeleteButton.Visibility = _canDelete ? Visibility.Visible : Visibility.Collapsed; };
            }
        }

        /// <summary>One layout item per extra field defined for the class, editing the value of the entity shown.</summary>
        protected List<FrameworkElement> GetDatoXFields(string entidad)
        {
            _datosX = Facade.GetDatosX(entidad, Actual?.ID ?? 0, _QueryHelper);
            var items = new List<FrameworkElement>();
            foreach (var v in _datosX)
            {
                var edit = new TextEdit();
                edit.SetBinding(BaseEdit.EditValueProperty, new Binding(nameof(DatoXValor.Valor)) { Source = v, Mode = BindingMode.TwoWay });
                edit.EditValueChanged += (s, e) => SetModified(edit);
                items.Add(new LayoutItem { Label = v.DatoX.Nombre, Content = edit });
            }
            return items;
        }

        // Called once the entity is saved, so that a new entity's values get its key.
        void SaveDatosX()
        {
            if (_datosX != null && Actual != null && Actual.ID != 0) Facade.SaveDatosX(_datosX, Actual.ID);
        }
    }
}
