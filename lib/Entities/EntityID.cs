namespace IPoint.Entities
{
    /// <summary>The key of an entity of type T, passed to facade filters.</summary>
    public partial class EntityID<T>
    {
        public EntityID(long id) { ID = id; }
        public long ID { get; set; }
        public override string ToString() => ID.ToString();
    }
}
