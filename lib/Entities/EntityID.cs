namespace IPoint.Entities
{
    /// <summary>The key of an entity of type T, passed to facade filters.</summary>
    public partial class EntityID<T>
    {
        public EntityID(long id) { ID = id; }
        public EntityID(long? id) : this(id ?? 0) { }
        public long ID { get; set; }
        public override string ToString() => ID.ToString();
    }
}
