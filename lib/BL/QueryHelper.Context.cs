namespace IPoint.Common.BL.Utils
{
    public partial class QueryHelper
    {
        /// <summary>Forgets the entities read so far, so the next reads give fresh objects.</summary>
        public void ReCreateContext() => Entities.Clear();
    }
}
