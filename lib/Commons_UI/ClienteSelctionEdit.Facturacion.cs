using IPoint.Common.BL.Utils;
using IPoint.Commons.UI.BaseWindows;

namespace IPoint.Commons.UI.Controls
{
    public partial class ClienteSelctionEdit
    {
        /// <summary>Ties the control to the screen; with a key it shows that customer, without one it keeps what it shows.</summary>
        public void Init(CasoUso owner, long? idCliente, TipoCliente? tipo, QueryHelper qh)
        {
            if (idCliente.HasValue) Init(owner, idCliente.Value, tipo ?? TipoCliente.Entidad, qh);
            else _owner = owner;
        }
    }
}
