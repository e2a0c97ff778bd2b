namespace IPoint.Commons.UI.BaseWindows
{
    /// <summary>
    /// Edit state of a use case: NONE shows the current item read-only, NEW edits an unsaved item,
    /// EDIT edits the current item. The other names are the same states as older screens call them.
    /// </summary>
    public enum EditState
    {
        NONE, NEW, EDIT,
        View = NONE, Show = NONE, READ = NONE, Off = NONE,
        New = NEW, Nuevo = NEW
    }
}
