/*
 * Builds a new list of depots sorted by name on every read.
 */
using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    public partial class Sucursal
    {
        public List<Deposito> DepositosOrdenadosPorNombre => Depositos.OrderBy(x => x.Nombre).ToList();
    }
}
