namespace IPoint.Commons.UI.BaseWindows
{
    public partial class CasoUso
    {
        /// <summary>Whether closing with unsaved changes asks first.</summary>
        public bool ConfirmOnCancel { get; set; } = true;
    }
}
