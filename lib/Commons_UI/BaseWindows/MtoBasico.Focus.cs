namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class MtoBasico<T>
    {
        /// <summary>True while an item is being shown (the focus moves to another row): no user edit.</summary>
        protected bool IsChangingFocus => _loading;
    }
}
