namespace IPoint.Entities
{
    /// <summary>The key of an entity of type T, passed instead of the entity.</summary>
    public partial class EntityID<T>
    {
        public EntityID(long id) { ID = id; }
        public long ID { get; }
        public override string ToString() => ID.ToString();
    }
}
