using System;
using System.Collections.Generic;
using System.Linq;

namespace IPoint.Entities
{
    // The invoice simulation: prices from a list, discounts, taxes and totals.
    public partial class Factura
    {
        public ListaPrecio ListaPrecio { get => Ref<ListaPrecio>(); set => Ref(value); }
        public DateTime FechaVencimiento { get; set; }
        /// <summary>The invoice discount in percent, on the lines' net amount.</summary>
        public decimal Descuento { get; set; }
        public ClienteRetail ClienteRetail => Cliente as ClienteRetail;
        /// <summary>The lines with a quantity, in the order of Lineas.</summary>
        public List<FacturaLinea> LineasReales => Lineas.Where(x => x.Cantidad != 0).ToList();
        /// <summary>The lines' net amounts, before the invoice discounts and the taxes.</summary>
        public decimal SubTotal => Lineas.Sum(x => x.ImporteLinea);
        /// <summary>The net amount after the invoice discount and the promotion discount.</summary>
        public decimal Neto => SubTotal * (1 - Descuento / 100) - (decimal)DescuentoPromoReglas;
        /// <summary>The part of each line's net amount left after the invoice discounts.</summary>
        public decimal FactorNeto => SubTotal == 0 ? 0 : Neto / SubTotal;
        public decimal TotalImpuestos => Lineas.Sum(x => Math.Round(x.ImporteLinea * FactorNeto * x.Impuesto / 100, 2, MidpointRounding.AwayFromZero));
        public decimal Total => Math.Round(Neto, 2, MidpointRounding.AwayFromZero) + TotalImpuestos;
    }

    public partial class FacturaLinea
    {
        /// <summary>The line discount in percent.</summary>
        public decimal Descuento { get; set; }
        /// <summary>The tax rate in percent.</summary>
        public decimal Impuesto { get; set; }
        public Impuesto ImpuestoIVA { get => Ref<Impuesto>(); set => Ref(value); }
        public Factura Factura { get => Ref<Factura>(); set => Ref(value); }
        /// <summary>The line's price without promotion rules' discounts (the list price).</summary>
        public decimal PrecioUnitarioLista { get; set; }
        /// <summary>Values the rules read by name ("Linea.Talle_Valor"...), not stored.</summary>
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();
        /// <summary>The net amount: quantity by price, less the line discount and the promotion discount.</summary>
        public decimal ImporteLinea => Math.Round(Importe * (1 - Descuento / 100) - (decimal)DescuentoPromoReglas, 2, MidpointRounding.AwayFromZero);

        /// <summary>Puts the SKU's value in the category under "Linea.&lt;Categoria&gt;_Codigo" and "_Valor".</summary>
        public void SetValorCategoriaPropertiesForRules(CategoriaProducto categoria)
        {
            var valor = SKUEmpresa?.GetValorCategoria(categoria);
            Properties["Linea." + categoria.NombreWithoutSpaces + "_Codigo"] = valor?.Codigo;
            Properties["Linea." + categoria.NombreWithoutSpaces + "_Valor"] = valor?.Valor;
        }
    }

    public partial class Cliente
    {
        /// <summary>The customer's category, which gives its discount and price list.</summary>
        public CategoriaClienteRetail CategoriaClienteReal { get => Ref<CategoriaClienteRetail>(); set => Ref(value); }
    }

    public partial class ClienteRetail
    {
        /// <summary>The customer's addresses (an employee's too, as an employee is one).</summary>
        public TrackableCollection<Direccion> Direcciones { get; } = new TrackableCollection<Direccion>();
    }

    public partial class CategoriaClienteRetail
    {
        /// <summary>The discount in percent the category's customers get on each line.</summary>
        public double Descuento { get; set; }
    }

    public partial class ClienteFinalRetailSelectionData : EntitySelectionData
    {
        public string Apellido { get; set; }
        public string DocumentoIdentidad { get; set; }
    }
}
