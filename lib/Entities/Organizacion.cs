/*
 * Holds the organisational reference entities: countries, currencies, companies with their
 * branches, branch groups, zones, exchange rates, external systems, warehouses, clients, and the
 * link between a product and a company. Entities expose references through Ref and keys through Fk
 * or GetFK. Several also add an ID-named alias of ID.
 */
using System;

namespace IPoint.Entities
{
    public partial class GrupoComercial : NombreEntity { }

    public partial class Pais : NombreEntity
    {
        /// <summary>
        /// IDPais is an alias of ID; the same pattern appears as IDMoneda, IDEmpresa and
        /// IDSucursal.
        /// </summary>
        public long IDPais { get => ID; set => ID = value; }
    }

    public partial class Moneda : CodigoNombreEntity
    {
        public long IDMoneda { get => ID; set => ID = value; }
        public string Simbolo { get; set; }
    }

    public partial class TipoDocumentoIdentidad : CodigoNombreEntity { }

    public partial class Direccion : EntityBase
    {
        /// <summary>
        /// Street, number and city are free text with no validation here.
        /// </summary>
        public string Calle { get; set; }
        public string Numero { get; set; }
        public string Ciudad { get; set; }
    }

    public partial class Imagen : NombreEntity
    {
        public byte[] Image { get; set; }
        public CategoriaImagen Categoria { get; set; }
    }

    public partial class Empresa : NombreEntity
    {
        public long IDEmpresa { get => ID; set => ID = value; }
        public string RazonSocial { get; set; }
        public string NumeroDocumento { get; set; }
        public bool EsFranquicia { get; set; }
        public string ImplGadgetCotizaciones { get; set; }
        public GrupoComercial GrupoComercial { get => Ref<GrupoComercial>(); set => Ref(value); }
        public Direccion Direccion { get => Ref<Direccion>(); set => Ref(value); }
        public Imagen Imagen { get => Ref<Imagen>(); set => Ref(value); }
        /// <summary>The company's local currency.</summary>
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
        public Pais Pais { get => Ref<Pais>(); set => Ref(value); }
        public TipoDocumentoIdentidad TipoDocumentoIdentidad { get => Ref<TipoDocumentoIdentidad>(); set => Ref(value); }
        public Impuesto Impuesto { get => Ref<Impuesto>(); set => Ref(value); }
        public TerminoPago TerminoPago { get => Ref<TerminoPago>(); set => Ref(value); }
        public ListaPrecio ListaPrecio { get => Ref<ListaPrecio>(); set => Ref(value); }
        /// <summary>
        /// Unlike IDMonedaLocal and IDImpuestoIVA, this key can be set.
        /// </summary>
        public long? IDPais { get => Fk(); set => Fk(value); }
        /// <summary>
        /// Read-only: it fetches the key stored under the name IDMoneda, so the property name and
        /// the key name differ, and the key cannot be set through this property.
        /// </summary>
        public long? IDMonedaLocal => GetFK("IDMoneda");
        /// <summary>The company's VAT.</summary>
        public long? IDImpuestoIVA => GetFK("IDImpuesto");
        /// <summary>
        /// The list is get-only and created empty, so it is never replaced, only filled.
        /// </summary>
        public TrackableCollection<Sucursal> Sucursales { get; } = new TrackableCollection<Sucursal>();
    }

    public partial class Sucursal : CodigoNombreEntity
    {
        public long IDSucursal { get => ID; set => ID = value; }
        public Empresa Empresa { get => Ref<Empresa>(); set => Ref(value); }
        public long? IDEmpresa { get => Fk(); set => Fk(value); }
    }

    public partial class GrupoSucursales : NombreEntity
    {
        /// <summary>
        /// Groups branches. Like Empresa.Sucursales, the list is get-only and starts empty.
        /// </summary>
        public TrackableCollection<Sucursal> Sucursales { get; } = new TrackableCollection<Sucursal>();
    }

    public partial class Zona : CodigoNombreEntity { }

    public partial class CotizacionInterbancaria : EntityBase
    {
        DateTime _fecha;
        public DateTime Fecha { get => _fecha; set => Set(ref _fecha, value); }
        /// <summary>
        /// Only Fecha goes through Set; Cotizacion is a plain property.
        /// </summary>
        public decimal Cotizacion { get; set; }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
    }

    public partial class SistemaExterno : CodigoNombreEntity
    {
        public Empresa Empresa { get => Ref<Empresa>(); set => Ref(value); }
        public Imagen Imagen { get => Ref<Imagen>(); set => Ref(value); }
    }

    // Picked in selection windows; stored by later jobs.
    public partial class Deposito : CodigoNombreEntity
    {
        public Sucursal Sucursal { get => Ref<Sucursal>(); set => Ref(value); }
    }

    public partial class Cliente : NombreEntity { public string Email { get; set; } }

    public partial class ProductoEmpresa : EntityBase
    {
        /// <summary>
        /// Links a Producto to an Empresa; ProductoEmpresa.cs adds the company-specific flags and
        /// prices.
        /// </summary>
        public Producto Producto { get => Ref<Producto>(); set => Ref(value); }
        public Empresa Empresa { get => Ref<Empresa>(); set => Ref(value); }
    }
}
