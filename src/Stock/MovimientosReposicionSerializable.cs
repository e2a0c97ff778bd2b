/*
 * Plain data holders for a stock replenishment setup: an origin branch, ordered destination
 * branches, the stock figure to consult, the SKUs involved and the recorded movements. They also
 * hold a flattened row per SKU and branch, and a list of branch IDs. They carry only public fields
 * and auto-properties with no logic, so a whole object can be written out and read back. The
 * parameterless constructors suit serializers that create an instance before filling in its
 * members.
 */
using IPoint.Entities;
using System.Collections.Generic;
using System.Windows;

namespace BeldeVik.Stock
{
    public class MovimientosReposicionSerializable
    {
        #region Fields

        public long IDSucursalOrigen;

        public List<SucursalOrden> SucursalesDestino;

        public ConsultarStock ConsultarStockEn;

        public List<long> IDSKUEmpresa;

        public List<RegistroMovimientosSerializable> Movimientos;

        #endregion

        #region Constructor

        public MovimientosReposicionSerializable()
        {
            // Lists start empty rather than null, so callers can add destinations, SKUs and
            // movements straight after construction.
            this.SucursalesDestino = new List<SucursalOrden>();
            this.IDSKUEmpresa = new List<long>();
            this.Movimientos = new List<RegistroMovimientosSerializable>();
        }

        #endregion

        #region Nested

        /// <summary>
        /// Chooses which stock figure to consult: the one held in the warehouse or the theoretical
        /// one.
        /// </summary>
        public enum ConsultarStock
        {
            STOCK_EN_DEPOSITO,
            STOCK_TEORICO
        }

        /// <summary>
        /// Pairs a destination branch ID with an Orden value; nothing in this class sorts by it.
        /// </summary>
        public class SucursalOrden
        {
            public long IDSucursal;
            public int Orden;

            public SucursalOrden(long idSucursal, int orden)
            {
                this.IDSucursal = idSucursal;
                this.Orden = orden;
            }
        }

        #endregion
    }

    public class ReposicionClassSerializable
    {
        #region Properties

        public bool IsSucursalOrigen { get; set; }

        public long SKU { get; set; }

        public long IDSucursal { get; set; }

        public long IDSucursalOrigen { get; set; }

        public SKUSucursal SKUSucursal { get; set; }

        internal ReposicionClassSerializable SucursalOrigenItem { get; private set; }

        public double Stock { get; set; }

        public double Cantidad { get; set; }

        /// <summary>
        /// Destino: Old Stock + Cantidad = Saldo
        /// Origen: Old Stock - Cantidad = Saldo
        /// </summary>
        public double Saldo { get; set; }

        public double StockOriginal { get; private set; }

        #endregion

        #region Constructor

        public ReposicionClassSerializable(SKUEmpresaSelectionData sku, Sucursal sucursal, Sucursal sucursalOrigen, double stock, SKUSucursal skuSucursal)
        {
        }
        #endregion
    }

    public class GuardarSucursalesSerializable
    {
        /// <summary>
        /// The constructor leaves this unassigned, so it stays null until a caller sets it.
        /// </summary>
        public List<long> IDSucursales;

        public GuardarSucursalesSerializable()
        {
        }
    }
}
