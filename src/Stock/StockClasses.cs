/*
 * Models stock rotation between branches and prepares it for storage and for a pivot grid.
 * RotacionStockClass holds one SKU's stock figures at one branch and derives balance and months of
 * inventory from them. The serializable classes flatten those rows into numeric IDs, values and an
 * XML list of shipments, and GuardarMovimientosSerializable collects the branch IDs, SKU IDs and
 * movement records for saving. RotacionReposicionUtils adds unbound fields to a DevExpress pivot
 * grid, and AddColumnsPivotMostrarProducto can be called again later to switch which product
 * column is shown.
 */
using DevExpress.Utils.Extensions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.Utils;
using IPoint.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BeldeVik.Stock
{
    /// <summary>
    /// One SKU at one branch: current stock, quantities to send and receive, sales over a query
    /// window, and the shipments assigned to other branches.
    /// </summary>
    public class RotacionStockClass
    {
        public SKUEmpresaSelectionData SKU { get; set; }
        public Sucursal Sucursal { get; set; }
        private double _Stock;
        /// <summary>
        /// Every assignment to Stock also overwrites StockOriginal, so StockOriginal holds the last
        /// value written through this setter; its private setter leaves this as the only way to
        /// change it.
        /// </summary>
        public double Stock { get { return _Stock; } set { _Stock = value; StockOriginal = value; } }
        public double Enviar { get; set; }
        public double Recibir { get; set; }
        /// <summary>
        /// Projected balance after moves; for example Stock 10, Recibir 4 and Enviar 3 give 11.
        /// </summary>
        public double Saldo { get { return Stock + Recibir - Enviar; } }
        public double StockMenosEnviar { get { return Stock - Enviar; } }
        public double StockOriginal { get; private set; }
        public DateTime FechaDesdeConsultaVenta { get; set; }
        public DateTime FechaHastaConsultaVenta { get; set; }
        /// <summary>
        /// Set only by the parameterized constructor; the parameterless constructor leaves it at 0,
        /// which makes MesesInventario null.
        /// </summary>
        public double MesesCalculo { get; private set; }
        public double Venta { get; set; }
        /// <summary>
        /// Cases are checked in order: null when there is no calculation period, null when sales
        /// and balance are both 0, a fixed 10 when nothing sold but balance is positive, and
        /// otherwise Saldo / Venta * MesesCalculo rounded to one decimal; for example Saldo 12,
        /// Venta 6 and MesesCalculo 3 give 6.0.
        /// </summary>
        public double? MesesInventario { get { if (MesesCalculo == 0) return null; else if (Venta == 0 && Saldo == 0) return null; else if (Venta == 0 && Saldo > 0) return 10; else return Math.Round(Saldo / Venta * MesesCalculo, 1); } }
        /// <summary>
        /// Shipments from this row to each destination branch, keyed by the Sucursal object; both
        /// constructors create it, so it is never null.
        /// </summary>
        public Dictionary<Sucursal, double> Envios { get; private set; }

        public RotacionStockClass()
        {
            Envios = new Dictionary<Sucursal, double>();
        }

        public RotacionStockClass(SKUEmpresaSelectionData sku, Sucursal sucursal, double stockActual, double stockEnviar, double stockRecibir, DateTime fechaConsultaVentaDesde, DateTime fechaConsultaVentaHasta, double ventas = 0)
        {
            Envios = new Dictionary<Sucursal, double>();

            this.SKU = sku;
            this.Sucursal = sucursal;
            // Going through the Stock property also records StockOriginal.
            this.Stock = stockActual;
            this.Enviar = stockEnviar;
            this.Recibir = stockRecibir;
            this.FechaDesdeConsultaVenta = fechaConsultaVentaDesde;
            this.FechaHastaConsultaVenta = fechaConsultaVentaHasta;
            this.Venta = ventas;

            // When the SKU has no sales start date, the query start date is used instead.
            var fechaDesdeCalculo = SKU.FechaInicioVenta ?? FechaDesdeConsultaVenta;
            // The period starts at whichever is later, the SKU's sales start or the query start,
            // and its length in days is divided by 30; for example, a sales start 30 days before
            // the query end and a query start 90 days before it give 30 / 30 = 1.0 month. A start
            // after the end date gives a negative value.
            MesesCalculo = (FechaHastaConsultaVenta.Subtract(new DateTime(Math.Max(fechaDesdeCalculo.Ticks, FechaDesdeConsultaVenta.Ticks))).TotalDays) / 30;
        }
    }

    /// <summary>
    /// A single quantity moved from one row to another, kept so the move can be reversed.
    /// </summary>
    public class UndoRotacionStock
    {
        public RotacionStockClass Origen { get; set; }
        public RotacionStockClass Destino { get; set; }
        public double Cantidad { get; set; }
    }

    /// <summary>
    /// Flat copy of a RotacionStockClass that keeps only numeric IDs and values, with shipments
    /// stored as XML.
    /// </summary>
    public class RotacionStockClassSerializable
    {
        public XElement EnviosXML { get; set; }
        public long IDSKUEmpresa { get; set; }
        public long IDSucursal { get; set; }
        public double Stock { get; set; }
        public double Enviar { get; set; }
        public double Recibir { get; set; }
        public double Saldo { get; set; }

        public RotacionStockClassSerializable()
        {
        }

        public RotacionStockClassSerializable(RotacionStockClass rotacionStock)
        {
            // Shipments are re-keyed by IDSucursal; Add throws ArgumentException if two Sucursal
            // keys share the same ID.
            Dictionary<long, double> enviosIDs = new Dictionary<long, double>();
            if (rotacionStock.Envios.Any())
            {
                foreach (var item in rotacionStock.Envios)
                    enviosIDs.Add(item.Key.IDSucursal, item.Value);
            }

            // Produces <items> with one <item id="..." value="..."/> for each shipment; with no
            // shipments it is an empty <items/> element.
            EnviosXML = new XElement("items", enviosIDs.Select(x => new XElement("item", new XAttribute("id", x.Key), new XAttribute("value", x.Value))));
            // The SKU ID comes from SKU.IDSKU; SKU and Sucursal must be set on the source row.
            IDSKUEmpresa = rotacionStock.SKU.IDSKU;
            IDSucursal = rotacionStock.Sucursal.IDSucursal;
            Stock= rotacionStock.Stock;
            Enviar = rotacionStock.Enviar;
            Recibir= rotacionStock.Recibir;
            // Saldo is stored as a snapshot of the computed value at construction time.
            Saldo= rotacionStock.Saldo;
        }
    }

    /// <summary>
    /// One movement between two rows, with both sides flattened.
    /// </summary>
    public class RegistroMovimientosSerializable
    {
        public RotacionStockClassSerializable ItemOrigen { get; set; }
        public RotacionStockClassSerializable ItemDestino { get; set; }
        public double Cantidad { get; set; }

        public RegistroMovimientosSerializable()
        {
        }

        public RegistroMovimientosSerializable(RotacionStockClass itemOrigen, RotacionStockClass itemDestino, double cantidad)
        {
            // Both sides are captured when the record is built, so later changes to the rows are
            // not reflected.
            ItemOrigen = new RotacionStockClassSerializable(itemOrigen);
            ItemDestino = new RotacionStockClassSerializable(itemDestino);
            Cantidad = cantidad;
        }
    }

    /// <summary>
    /// Payload for saving movements; the constructor starts every list empty rather than null.
    /// </summary>
    public class GuardarMovimientosSerializable
    {
        public List<long> IDSucursales;
        public List<long> IDSKUEmpresa;
        public List<RegistroMovimientosSerializable> Movimientos;

        public GuardarMovimientosSerializable()
        {
            IDSucursales = new List<long>();
            IDSKUEmpresa = new List<long>();
            Movimientos = new List<RegistroMovimientosSerializable>();
        }
    }

    public class RotacionReposicionUtils
    {
        /// <summary>
        /// Adds three visible filter-area fields (management unit, quality and balance flag), two
        /// hidden row-area fields (size and season), and one hidden row-area field for each product
        /// category. It then adds the product and SKU fields unless mostrarProductoRotStock is
        /// null. The UnboundFieldName values are the keys the grid asks for when it requests
        /// unbound data.
        /// </summary>
        public static void AddUnboundColumnsToPivot(DevExpress.Xpf.PivotGrid.PivotGridControl PvtGrid, string mostrarProductoRotStock, bool showProductTotals)
        {
            var fieldUnidadGestion = new DevExpress.Xpf.PivotGrid.PivotGridField();
            fieldUnidadGestion.Name = "Field_UnidadGestion";
            fieldUnidadGestion.UnboundType = DevExpress.Xpf.PivotGrid.FieldUnboundColumnType.String;
            fieldUnidadGestion.UnboundFieldName = "FUnidadGestion";
            fieldUnidadGestion.Area = DevExpress.Xpf.PivotGrid.FieldArea.FilterArea;
            fieldUnidadGestion.Caption = IPoint.Commons.Properties.EntitiesFields.Entity_UnidadGestion;
            fieldUnidadGestion.AllowExpand = true;
            fieldUnidadGestion.AllowedAreas = DevExpress.Xpf.PivotGrid.FieldAllowedAreas.RowArea | DevExpress.Xpf.PivotGrid.FieldAllowedAreas.FilterArea;
            fieldUnidadGestion.Visible = true;
            PvtGrid.Fields.Add(fieldUnidadGestion);
           
            var fieldCalidad = new DevExpress.Xpf.PivotGrid.PivotGridField();
            fieldCalidad.Name = "Field_Calidad";
            fieldCalidad.UnboundType = DevExpress.Xpf.PivotGrid.FieldUnboundColumnType.String;
            fieldCalidad.UnboundFieldName = "FCalidad";
            fieldCalidad.Area = DevExpress.Xpf.PivotGrid.FieldArea.FilterArea;
            fieldCalidad.Caption = IPoint.Commons.Properties.EntitiesFields.Entity_Calidad;
            fieldCalidad.AllowExpand = true;
            fieldCalidad.AllowedAreas = DevExpress.Xpf.PivotGrid.FieldAllowedAreas.RowArea | DevExpress.Xpf.PivotGrid.FieldAllowedAreas.FilterArea;
            fieldCalidad.Visible = true;
            PvtGrid.Fields.Add(fieldCalidad);

            var fieldEsSaldo = new DevExpress.Xpf.PivotGrid.PivotGridField();
            fieldEsSaldo.Name = "Field_EsSaldo";
            fieldEsSaldo.UnboundType = DevExpress.Xpf.PivotGrid.FieldUnboundColumnType.String;
            fieldEsSaldo.UnboundFieldName = "FEsSaldo";
            fieldEsSaldo.Area = DevExpress.Xpf.PivotGrid.FieldArea.FilterArea;
            fieldEsSaldo.Caption = IPoint.Commons.Properties.EntitiesFields.Property_EsSaldo;
            fieldEsSaldo.AllowExpand = true;
            fieldEsSaldo.AllowedAreas = DevExpress.Xpf.PivotGrid.FieldAllowedAreas.RowArea | DevExpress.Xpf.PivotGrid.FieldAllowedAreas.FilterArea;
            fieldEsSaldo.Visible = true;
            PvtGrid.Fields.Add(fieldEsSaldo);

            var fieldTalle = new DevExpress.Xpf.PivotGrid.PivotGridField();
            fieldTalle.Name = "Field_Talle";
            fieldTalle.UnboundType = DevExpress.Xpf.PivotGrid.FieldUnboundColumnType.String;
            fieldTalle.UnboundFieldName = "FTalle";
            fieldTalle.Area = DevExpress.Xpf.PivotGrid.FieldArea.RowArea;
            fieldTalle.Caption = IPoint.Commons.Properties.EntitiesFields.Entity_Talle;
            fieldTalle.AllowExpand = true;
            fieldTalle.AllowedAreas = DevExpress.Xpf.PivotGrid.FieldAllowedAreas.RowArea | DevExpress.Xpf.PivotGrid.FieldAllowedAreas.FilterArea;
            fieldTalle.Visible = false;
            PvtGrid.Fields.Add(fieldTalle);

            var fieldTemporada = new DevExpress.Xpf.PivotGrid.PivotGridField();
            fieldTemporada.Name = "Field_Temporada";
            fieldTemporada.UnboundType = DevExpress.Xpf.PivotGrid.FieldUnboundColumnType.String;
            fieldTemporada.UnboundFieldName = "FTemporada";
            fieldTemporada.Area = DevExpress.Xpf.PivotGrid.FieldArea.RowArea;
            fieldTemporada.Caption = IPoint.Commons.Properties.EntitiesFields.Entity_Temporada;
            fieldTemporada.AllowExpand = true;
            fieldTemporada.AllowedAreas = DevExpress.Xpf.PivotGrid.FieldAllowedAreas.RowArea | DevExpress.Xpf.PivotGrid.FieldAllowedAreas.FilterArea;
            fieldTemporada.Visible = false;
            PvtGrid.Fields.Add(fieldTemporada);

            // Each category field is named from NombreWithoutSpaces and keeps the category object
            // in Tag so later code can recover it; it may only be placed in the row area.
            var categoriasProducto = PrincipalBase.AllCategoriasProducto;
            foreach (var item in categoriasProducto)
            {
                var fieldCat = new DevExpress.Xpf.PivotGrid.PivotGridField();
                fieldCat.Name = "Field_Cat_" + item.NombreWithoutSpaces;
                fieldCat.UnboundType = DevExpress.Xpf.PivotGrid.FieldUnboundColumnType.String;
                fieldCat.UnboundFieldName = item.NombreWithoutSpaces;
                fieldCat.Area = DevExpress.Xpf.PivotGrid.FieldArea.RowArea;
                fieldCat.Caption = item.Nombre;
                fieldCat.AllowExpand = true;
                fieldCat.AllowedAreas = DevExpress.Xpf.PivotGrid.FieldAllowedAreas.RowArea;
                fieldCat.Visible = false;
                fieldCat.Tag = item;
                PvtGrid.Fields.Add(fieldCat);
            }

            // A null mode skips the product and SKU fields entirely.
            if (mostrarProductoRotStock != null)
                AddColumnsPivotMostrarProducto(PvtGrid, mostrarProductoRotStock, showProductTotals);
        }

        /// <summary>
        /// Replaces the product columns: it removes earlier product and SKU fields, adds at most
        /// one product field chosen by the mode string, and always re-adds the SKU field, so
        /// repeated calls do not create duplicates.
        /// </summary>
        public static void AddColumnsPivotMostrarProducto(DevExpress.Xpf.PivotGrid.PivotGridControl PvtGrid, string mostrarProductoRotStock, bool showProductTotals)
        {
            //borro unbound de producto primero

            PvtGrid.Fields.Remove(x => x.Name.Contains("Field_MostrarProducto"));
            // Together with the removal above, this drops every field whose Name contains either
            // substring, which covers all three product variants and FieldSKU.
            PvtGrid.Fields.Remove(x => x.Name.Contains("FieldSKU"));

            // The mode is compared with the enum member's name using case-sensitive string
            // equality; a value that matches no member adds no product field, only the SKU field.
            if (mostrarProductoRotStock.Equals(MostrarProductoRotStock.CodigoProducto.ToString()))
            {
                var fieldCodigo = new DevExpress.Xpf.PivotGrid.PivotGridField();
                fieldCodigo.Name = "Field_MostrarProducto_Codigo";
                fieldCodigo.Area = DevExpress.Xpf.PivotGrid.FieldArea.RowArea;
                fieldCodigo.UnboundType = DevExpress.Xpf.PivotGrid.FieldUnboundColumnType.String;
                fieldCodigo.UnboundFieldName = "FCodigoProducto";
                fieldCodigo.Caption = "Código Producto";
                // Subtotals for the product rows follow the caller's flag.
                fieldCodigo.ShowTotals = showProductTotals;
                fieldCodigo.AllowExpand = true;
                fieldCodigo.Visible = true;
                PvtGrid.Fields.Add(fieldCodigo);
            }
            if (mostrarProductoRotStock.Equals(MostrarProductoRotStock.NombreProducto.ToString()))
            {
                var fieldNombre = new DevExpress.Xpf.PivotGrid.PivotGridField();
                fieldNombre.Name = "Field_MostrarProducto_Nombre";
                fieldNombre.Area = DevExpress.Xpf.PivotGrid.FieldArea.RowArea;
                fieldNombre.UnboundType = DevExpress.Xpf.PivotGrid.FieldUnboundColumnType.String;
                fieldNombre.UnboundFieldName = "FNombreProducto";
                fieldNombre.Caption = "Nombre Producto";
                fieldNombre.AllowExpand = true;
                fieldNombre.Visible = true;
                fieldNombre.ShowTotals = showProductTotals;
                PvtGrid.Fields.Add(fieldNombre);
            } 
            
            if (mostrarProductoRotStock.Equals(MostrarProductoRotStock.CodigoYNombreProducto.ToString()))
            {
                var fieldCodigoYNombre = new DevExpress.Xpf.PivotGrid.PivotGridField();
                fieldCodigoYNombre.Name = "Field_MostrarProducto_CodigoYNombre";
                fieldCodigoYNombre.Area = DevExpress.Xpf.PivotGrid.FieldArea.RowArea;
                fieldCodigoYNombre.UnboundType = DevExpress.Xpf.PivotGrid.FieldUnboundColumnType.String;
                fieldCodigoYNombre.UnboundFieldName = "FCodigoYNombreProducto";
                fieldCodigoYNombre.Caption = "Codigo y Nombre Producto";
                fieldCodigoYNombre.AllowExpand = true;
                fieldCodigoYNombre.Visible = true;
                fieldCodigoYNombre.ShowTotals = showProductTotals;
                PvtGrid.Fields.Add(fieldCodigoYNombre);
            }

            // The SKU field cannot be dragged out of the row area, and its Custom sort mode leaves
            // ordering to the grid's custom sort handling.
            var fieldSKU = new DevExpress.Xpf.PivotGrid.PivotGridField
            {
                Name = "FieldSKU",
                FieldName = "SKU",
                Area = DevExpress.Xpf.PivotGrid.FieldArea.RowArea,
                AllowDrag = false,
                UnboundFieldName = "FSKU",
                Caption = "SKU",
                AllowExpand = true,
                Width = 250,
                Visible = true,
                SortMode = DevExpress.Xpf.PivotGrid.FieldSortMode.Custom
            };
            // Added after the product field, so within the row area it comes after that field in
            // the field collection.
            PvtGrid.Fields.Add(fieldSKU);
        }
    }
}
