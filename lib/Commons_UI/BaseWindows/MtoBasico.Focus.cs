namespace IPoint.Commons.UI.BaseWindows
{
    public abstract partial class MtoBasico<T>
    {
        /// <summary>True while an item is being shown (the focus moves to another row): no user edit.</summary>
        protected bool IsChangingFocus => _loading;
        bool _refreshingSource;
        /// <summary>True while the list is read again from the source and an item is shown from it.</summary>
        protected bool IsRefreshingSource => _refreshingSource;
    }
}
