using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The company the facade works on; null for the whole commercial group.</summary>
        public Empresa Empresa { get; protected set; }
    }
}
