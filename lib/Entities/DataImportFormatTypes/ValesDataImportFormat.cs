/*
 * Maps a voucher import row into ValeSelectionData. GetFields marks customer, company, branch and
 * amount as required, and expiry, gift card and comments as optional. CreateRow reads each value
 * back by the first name of its field.
 */
using System;
using System.Collections.Generic;

namespace IPoint.Entities.Utils.DataImportFormatTypes
{
    /// <summary>Vouchers to issue: customer key, company and branch code, amount, expiry, gift card code, comments.</summary>
    public partial class ValesDataImportFormat : DataImportFormatType
    {
        public override List<DataImportFormatField> GetFields() => new List<DataImportFormatField>
        {
            new DataImportFormatField("Cliente", "IDCliente", true),
            new DataImportFormatField("Empresa", "IDEmpresa", true),
            new DataImportFormatField("Sucursal", "CodigoSucursal", true),
            new DataImportFormatField("Monto", "Monto", true),
            new DataImportFormatField("Vencimiento", "Vencimiento", false),
            new DataImportFormatField("GiftCard", "CodigoGiftCard", false),
            new DataImportFormatField("Comentarios", "Comentarios", false),
        };

        /// <summary>
        /// Customer and company keys are read as decimals and cast to long, which drops any
        /// fraction toward zero, so 42.9 gives 42. A missing required number makes .Value throw,
        /// while Vencimiento stays a nullable date that may be left unset.
        /// </summary>
        public override EntitySelectionData CreateRow(IDictionary<string, string> v) => new ValeSelectionData
        {
            IDCliente = (long)Decimal(v, "Cliente").Value, IDEmpresa = (long)Decimal(v, "Empresa").Value, CodigoSucursal = Texto(v, "Sucursal"),
            Monto = Decimal(v, "Monto").Value, Vencimiento = Fecha(v, "Vencimiento"), CodigoGiftCard = Texto(v, "GiftCard"), Comentarios = Texto(v, "Comentarios"),
        };
    }
}

namespace IPoint.Entities
{
    /// <summary>A line of a voucher import file.</summary>
    public partial class ValeSelectionData : EntitySelectionData
    {
        public long IDCliente { get; set; }
        public long IDEmpresa { get; set; }
        public string CodigoSucursal { get; set; }
        public decimal Monto { get; set; }
        public DateTime? Vencimiento { get; set; }
        public string CodigoGiftCard { get; set; }
        public string Comentarios { get; set; }
    }
}
