/*
 * Deletes promotion rules that no group holds, and saves the edited lists of unit conversions and
 * of system code mappings. Each list save first deletes the removed rows that were ever stored,
 * then saves the rest, all inside one transaction.
 */
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.Server.BL
{
    public partial class ServerFacade
    {
        #region Promotion and commission rules

        /// <summary>Deletes a rule that no group holds.</summary>
        public void DeletePromocion(EntityID<Promocion> id)
        {
            // A rule still used by a group is refused before anything is deleted.
            if (IsReglaPromocionUtilizada(id))
                throw new BusinessException("La regla está en un grupo: quítela del grupo antes de eliminarla.");
            // The delete needs only the key, so a new object carrying just the ID is passed.
            DeleteObject(new Promocion { ID = id.ID });
        }

        #endregion

        #region Unit conversions and external codes

        /// <summary>Saves the edited conversions and deletes the removed ones, in one transaction.</summary>
        public void SaveConversionUnidadList(List<ConversionUnidad> list, List<ConversionUnidad> deleted)
            => Run(null, q => Store.InTransaction(q, () =>
            {
                // Rows with ID 0 were never stored, so only stored ones are deleted.
                deleted.Where(x => x.ID != 0).ToList().ForEach(x => Store.Delete(q, x));
                foreach (var x in list)
                {
                    // A conversion needs two different units; each error throws inside the
                    // transaction.
                    if (x.UnidadOrigen == null || x.UnidadDestino == null || x.UnidadOrigen.ID == x.UnidadDestino.ID)
                        throw new BusinessException("Conversión de unidades no válida.");
                    // A pair counts as a duplicate in either direction: A→B and B→A clash. Every
                    // item is compared with every other one.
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
                // The same rule applies: unsaved removed rows (ID 0) are skipped.
                deleted.Where(x => x.ID != 0).ToList().ForEach(x => Store.Delete(q, x));
                list.ForEach(x => Store.Save(q, x));
            }));

        #endregion
    }
}
