using System.Linq;
using IPoint.BL;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        /// <summary>Saves the supplier with its company data, contact and addresses, in one transaction. Name required, code unique.</summary>
        public void SaveProveedor(Proveedor p)
        {
            if (string.IsNullOrWhiteSpace(p.Nombre))
                throw new BusinessException("Ingrese el nombre del proveedor.", ExceptionType.BusinessRulesViolatedException);
            if (!string.IsNullOrWhiteSpace(p.Codigo) &&
                Filter<Proveedor>(null, false, "\"Codigo\" = @p0 AND \"IDProveedor\" <> @p1", p.Codigo.Trim(), p.ID).Any())
                throw new BusinessException("Ya existe un proveedor con el código " + p.Codigo + ".", ExceptionType.BusinessRulesViolatedException);
            Run(null, q => Store.InTransaction(q, () =>
            {
                var d = p.DatosEmpresa;
                if (d != null)
                {
                    // Stored references are not saved with their parent: contact and addresses go first.
                    if (d.Contacto != null) SaveObject(d.Contacto, q);
                    foreach (var dir in d.Direcciones.Where(x => x.Direccion != null)) SaveObject(dir.Direccion, q);
                    SaveObject(d, q);
                }
                SaveObject(p, q);
            }));
        }
    }
}
