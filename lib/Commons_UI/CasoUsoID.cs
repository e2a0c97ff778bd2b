namespace IPoint.Commons.UI
{
    /// <summary>Identifies a use case by what opened it: its menu item, or the name of that item.</summary>
    public class CasoUsoID
    {
        public object Id { get; private set; }

        public CasoUsoID(object id) { Id = id; }

        public override string ToString() => Id is System.Windows.FrameworkContentElement fe ? fe.Name : Id?.ToString();
    }
}
