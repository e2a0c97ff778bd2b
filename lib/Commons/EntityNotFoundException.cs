namespace IPoint.Commons.Exceptions
{
    /// <summary>The entity asked for is no longer stored.</summary>
    public class EntityNotFoundException : BusinessException
    {
        public EntityNotFoundException(string message) : base(message) { }
    }
}
