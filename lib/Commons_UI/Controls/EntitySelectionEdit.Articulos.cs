using System.Windows;

namespace IPoint.Commons.UI.Controls
{
    public partial class EntitySelectionEdit
    {
        public static readonly DependencyProperty EntityProperty = DependencyProperty.Register("Entity", typeof(object), typeof(EntitySelectionEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => { var s = (EntitySelectionEdit)d; if (!Equals(s.EditValue, e.NewValue)) s.EditValue = e.NewValue; }));

        /// <summary>The chosen entity (the same as EditValue).</summary>
        public object Entity { get => GetValue(EntityProperty); set => SetValue(EntityProperty, value); }

        /// <summary>Whether an entity must be chosen for the editor to be valid.</summary>
        public bool Required { get; set; }

        public override bool DoValidate() => base.DoValidate() && !(Required && EditValue == null);
    }
}
