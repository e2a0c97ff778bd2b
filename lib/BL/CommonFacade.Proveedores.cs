using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The next supplier code: one above the highest numeric code.</summary>
        public string GetNextNumeroProveedor() => NextNumero("Codigo");

        /// <summary>The next supplier accounting number: one above the highest numeric one.</summary>
        public string GetNextNumeroProveedorContabilidad() => NextNumero("NroContabilidad");

        static string NextNumero(string columna)
            => Convert.ToString(Run(null, q => Store.Scalar(q, "SELECT coalesce(max(" + Store.Q(columna) + "::numeric), 0) + 1 FROM \"Proveedor\" WHERE " +
                Store.Q(columna) + " ~ '^[0-9]+$'")));
    }
}
