using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Commons.BL.Parser.Elements;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Promociones.Commons;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        #region Promotion and commission rules

        /// <summary>Saves the rule after checking that it compiles.</summary>
        public void SaveReglaPromocion(Promocion p)
        {
            CompilarPromocion(p, true);
            SaveObject(p);
        }

        /// <summary>Whether a group of rules holds the rule.</summary>
        public bool IsReglaPromocionUtilizada(long idPromocion, QueryHelper qh = null)
            => Run(qh, q => (bool)Store.Scalar(q, "SELECT EXISTS (SELECT 1 FROM \"PromocionEnGrupo\" WHERE \"IDPromocion\" = @p0)", idPromocion));

        /// <summary>A commission rule compiles as a promotion and its actions only give commissions or seller expenses.</summary>
        public void CompilarComision(Promocion p, bool checkOperations)
        {
            CompilarPromocion(p, checkOperations);
            if (checkOperations && !ProcesadorReglas.getInstance().AccionesSon(p, "Comision", "GastosVendedor", "Mensaje", "NaDa"))
                throw new BusinessException("Una regla de comisión sólo lleva las acciones Comision, GastosVendedor, Mensaje o NaDa.");
        }

        public void SaveReglaComsion(Promocion p)
        {
            p.TipoPromocionComision = TipoPromocionComision.COMISIONES;
            CompilarComision(p, true);
            SaveObject(p);
        }

        /// <summary>Deletes a rule that no group holds.</summary>
        public void DeletePromocion(EntityID<Promocion> id)
        {
            if (IsReglaPromocionUtilizada(id.ID))
                throw new BusinessException("La regla está en un grupo: quítela del grupo antes de eliminarla.");
            DeleteObject(new Promocion { ID = id.ID });
        }

        /// <summary>Saves the group with its members; each member's rule must compile.</summary>
        public void SaveGrupoPromociones(PromocionesGrupo g)
        {
            foreach (var m in g.PromocionesEnGrupo.Where(x => x.Promocion != null))
                CompilarPromocion(m.Promocion, true);
            SaveObject(g);
        }

        #endregion

        #region Unit conversions and external codes

        /// <summary>Saves the edited conversions and deletes the removed ones, in one transaction.</summary>
        public void SaveConversionUnidadList(List<ConversionUnidad> list, List<ConversionUnidad> deleted)
            => Run(null, q => Store.InTransaction(q, () =>
            {
                deleted.Where(x => x.ID != 0).ToList().ForEach(x => Store.Delete(q, x));
                foreach (var x in list)
                {
                    if (x.UnidadOrigen == null || x.UnidadDestino == null || x.UnidadOrigen.ID == x.UnidadDestino.ID)
                        throw new BusinessException("Conversión de unidades no válida.");
                    if (list.Any(y => y != x && (y.UnidadOrigen?.ID == x.UnidadOrigen.ID && y.UnidadDestino?.ID == x.UnidadDestino.ID
                                                 || y.UnidadOrigen?.ID == x.UnidadDestino.ID && y.UnidadDestino?.ID == x.UnidadOrigen.ID)))
                        throw new BusinessException("Conversión de unidades duplicada: " + x.UnidadOrigen + " - " + x.UnidadDestino);
                    Store.Save(q, x);
                }
            }));

        /// <summary>Saves the edited code mappings and deletes the removed ones, in one transaction.</summary>
        public void SaveMapeoCodigosSistemaList(List<MapeoCodigosSistema> list, List<MapeoCodigosSistema> deleted)
            => Run(null, q => Store.InTransaction(q, () =>
            {
                deleted.Where(x => x.ID != 0).ToList().ForEach(x => Store.Delete(q, x));
                list.ForEach(x => Store.Save(q, x));
            }));

        #endregion
    }
}
