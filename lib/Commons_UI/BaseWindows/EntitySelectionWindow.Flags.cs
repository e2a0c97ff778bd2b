namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class EntitySelectionWindow<T>
    {
        /// <summary>Whether a found row may be opened for editing.</summary>
        public bool AllowEdit { get; set; } = true;
        /// <summary>Whether the button that shows a found row's record is offered.</summary>
        public bool ShowViewFichaControl { get; set; } = true;
    }
}
