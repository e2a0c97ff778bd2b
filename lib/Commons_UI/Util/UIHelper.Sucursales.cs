using DevExpress.Xpf.Editors;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI
{
    public static partial class UIHelper
    {
        /// <summary>Sets an error when the value is missing or not a whole number between min and max.</summary>
        public static bool ValidateInt(ValidationEventArgs e, object value, string fieldName, int min, int max)
        {
            string name = ResourceHelper.GetEntytyDisplayName(fieldName);
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                e.SetError(string.Format(IPoint.Commons.Properties.Messages.Validation_Empty, name));
                return false;
            }
            if (!int.TryParse(value.ToString(), out int i) || i < min || i > max)
            {
                e.SetError(string.Format(IPoint.Commons.Properties.Messages.Validation_Rango, name, min, max));
                return false;
            }
            return true;
        }
    }
}
