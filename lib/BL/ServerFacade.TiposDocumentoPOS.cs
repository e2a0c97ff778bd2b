using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>Adds to each POS given its new menu entries (by POS key), in one transaction.</summary>
        public void SavePOSTiposDocumento(List<POS> poss, Dictionary<long, List<ConfiguracionMenuPOS>> configsByPos)
        {
            var configs = poss.SelectMany(p => configsByPos.TryGetValue(p.ID, out var l) ? l : new List<ConfiguracionMenuPOS>()).ToList();
            if (configs.Any(c => c.IDTipoDocumento == null || c.IDPOS == null))
                throw new BusinessException("Falta el POS o el tipo de documento.", ExceptionType.BusinessRulesViolatedException);
            Run(null, q => Store.InTransaction(q, () => configs.ForEach(c => SaveObject(c, q))));
        }

        /// <summary>Saves the POS with its menu entries.</summary>
        public void SavePOS(POS pos) => SaveObject(pos);
    }
}
