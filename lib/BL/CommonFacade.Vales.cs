/*
 * Two single-column edits of a voucher, its expiry date and its gift-card code, both go through
 * one helper. The helper runs a single UPDATE and treats zero affected rows as a voucher that does
 * not exist.
 */
using System;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        public void CambiarVencimientoVale(EntityID<Vale> vale, DateTime vencimiento, QueryHelper qh = null) =>
            UpdateValeColumn(vale, "Vencimiento", vencimiento, qh);

        public void AsociarGiftCardVale(EntityID<Vale> vale, string codigoGiftCard, QueryHelper qh = null) =>
            UpdateValeColumn(vale, "CodigoGiftCard", codigoGiftCard, qh);

        /// <summary>
        /// Only the two methods above call this, each with a fixed column name.
        /// </summary>
        void UpdateValeColumn(EntityID<Vale> vale, string column, object value, QueryHelper qh)
        {
            // Zero rows updated means no voucher has that ID, and the Vale_NoExiste message names
            // it.
            if (Run(qh, q => Store.Execute(q, "UPDATE \"Vale\" SET " + Store.Q(column) + " = @p0 WHERE \"IDVale\" = @p1", value, vale.ID)) == 0)
                throw new BusinessException(string.Format(Messages.Vale_NoExiste, vale.ID));
        }
    }
}
