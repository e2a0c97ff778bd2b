namespace IPoint.Entities
{
    public abstract partial class EntityBase
    {
        /// <summary>Starts tracking changes, a value set to null included, before a screen edits the entity.</summary>
        public void StartNulleableTracking() => StartTracking();
    }
}
