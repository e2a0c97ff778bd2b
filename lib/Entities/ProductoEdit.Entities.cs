using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IPoint.Entities
{
    public partial class ConsultaStock
    {
        /// <summary>True when the row holds no stock of any kind.</summary>
        public bool AreAllZero() => Stock == 0 && StockDisponible == 0 && CantidadDeposito == 0 && CantidadPedida == 0 && CantidadReservada == 0
                                    && CantidadARemitir == 0 && CantidadTransitoEnviar == 0 && CantidadTransitoRecibir == 0;
    }

    public partial class SKU
    {
        /// <summary>The SKU's record in the company (through the product's company record), or null.</summary>
        public SKUEmpresa GetSKUEmpresa(long idEmpresa)
            => Producto?.ProductosEmpresa.FirstOrDefault(x => x.IDEmpresa == idEmpresa || x.Empresa?.ID == idEmpresa)?
                   .SKUsEmpresa.FirstOrDefault(x => x.SKU == this || ID != 0 && x.IDSKU == ID);
    }

    public partial class ProductoEmpresa
    {
        /// <summary>The product's tax in the company (the VAT).</summary>
        public Impuesto Impuesto { get => ImpuestoIVA; set => ImpuestoIVA = value; }
    }

    public partial class UnidadGestion
    {
        bool _esAbstracta, _hasValores;
        /// <summary>A grouping unit: products are not created in it.</summary>
        public bool EsAbstracta { get => _esAbstracta; set => Set(ref _esAbstracta, value); }
        /// <summary>Set when products are not created in the unit because of its structure.</summary>
        public bool HasValores { get => _hasValores; set => Set(ref _hasValores, value); }
    }

    public partial class Temporada
    {
        public long IDTemporada { get => ID; set => ID = value; }
    }

    public partial class ListaPrecio
    {
        public DateTime? FechaCreacion { get; set; } = DateTime.Now;
    }

    public partial class Producto
    {
        bool _borrado;
        public bool Borrado { get => _borrado; set => Set(ref _borrado, value); }
        /// <summary>Every picture of the gallery was sent to the web channels.</summary>
        public bool EstanTodasEnviadas => Imagenes.All(x => x.Enviada);
    }

    public partial class ProductoImagen
    {
        bool _enviada;
        /// <summary>The picture was sent to the web channels.</summary>
        public bool Enviada { get => _enviada; set => Set(ref _enviada, value); }
    }

    public partial class FacturaCompraSelectionData
    {
        public DateTime FechaDocumento { get; set; }
        public string SerieInterna { get; set; }
        public long? NumeroInterno { get; set; }
        public string ProveedorNombre { get; set; }
    }

    public static partial class FuncionesSeguridadCodes
    {
        public const string VER_COSTOS = "VER_COSTOS";
    }
}
