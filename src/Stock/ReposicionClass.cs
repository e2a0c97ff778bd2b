/*
 * Models one pivot row for a SKU at a branch during replenishment, and links each destination row
 * to the row for the same SKU at the origin branch. A change to a destination's Cantidad adds the
 * same change to the origin row's Cantidad, so the origin accumulates what its destinations take.
 * Saldo is derived from Stock and Cantidad according to the row's role. The origin row is looked
 * up lazily through the ReposicionLocales passed to the constructor.
 */
using IPoint.Entities;

namespace BeldeVik.Stock
{
    public class ReposicionClass
    {
        #region Fields

        private ReposicionLocales _RepoLocales;
        private double _Stock;
        private double _Cantidad;

        #endregion

        #region Properties

        public bool IsSucursalOrigen { get; set; }

        public SKUEmpresaSelectionData SKU { get; set; }

        public Sucursal Sucursal { get; set; }

        public Sucursal SucursalOrigen { get; set; }

        public SKUSucursal SKUSucursal { get; set; }

        /// <summary>
        /// Cached origin row, filled once by SetItemOrigen.
        /// </summary>
        internal ReposicionClass SucursalOrigenItem { get; private set; }

        public double Stock
        {
            get { return this._Stock; }
            // Setting Stock also overwrites StockOriginal, so the two stay equal through this
            // setter.
            set
            {
                this._Stock = value;
                this.StockOriginal = value;
            }
        }

        public double Cantidad
        {
            get { return this._Cantidad; }
            set
            {
                // Example: going from 2 to 5 gives difCantidad = -3, so the origin's Cantidad
                // rises by 3.
                double difCantidad = this._Cantidad - value;

                this._Cantidad = value;
                // Only destination rows propagate. The origin row's own setter stops here, which
                // ends the chain when the origin's Cantidad is updated below.
                if (!this.IsSucursalOrigen)
                {
                    this.SetItemOrigen();
                    this.SucursalOrigenItem.Cantidad -= difCantidad;
                }
            }
        }

        /// <summary>
        /// Destino: Old Stock + Cantidad = Saldo
        /// Origen: Old Stock - Cantidad = Saldo
        /// </summary>
        public double Saldo
        {
            // With Stock 10 and Cantidad 3, an origin shows 7 and a destination shows 13.
            get
            {
                if (this.IsSucursalOrigen)
                    return this.Stock - this.Cantidad;
                return this.Stock + this.Cantidad;
            }
        }

        public double Ventas { get; set; }

        public double StockOriginal { get; private set; }

        public double CantDeposito { get; set; }
        public double CantPedida { get; set; }
        public double CantARemitir { get; set; }
        public double CantReservada { get; set; }

        #endregion

        #region Constructor

        public ReposicionClass(SKUEmpresaSelectionData sku, Sucursal sucursal, Sucursal sucursalOrigen, double stock, SKUSucursal skuSucursal, double ventas,
                               ReposicionLocales wnd, double cantDeposito, double cantPedida, double cantARemitir, double cantReservada)
        {
            this._RepoLocales = wnd;
            this.SKU = sku;
            this.Sucursal = sucursal;
            this.SucursalOrigen = sucursalOrigen;
            this.SKUSucursal = skuSucursal;
            // The role is fixed here by comparing branch IDs.
            this.IsSucursalOrigen = this.Sucursal.IDSucursal == this.SucursalOrigen.IDSucursal;
            this.Stock = stock;
            this.Ventas = ventas;
            this.CantDeposito = cantDeposito;
            this.CantPedida = cantPedida;
            this.CantARemitir = cantARemitir;
            // Cantidad is not set here, so it starts at 0 and construction triggers no origin
            // lookup.
            this.CantReservada = cantReservada;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fetches the origin row for this SKU through the ReposicionLocales only when first
        /// needed, and keeps it for later calls.
        /// </summary>
        public void SetItemOrigen()
        {
            if (this.SucursalOrigenItem == null)
                this.SucursalOrigenItem = this._RepoLocales.GetItem(this.SKU, this.SucursalOrigen);
        }

        #endregion
    }
}
