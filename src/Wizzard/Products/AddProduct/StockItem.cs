/*
 * One stock line for a Color and Talle pair with a Cantidad. Setting Color or Talle also stores
 * its display name, which is "Sin apertura" when the value is null.
 */
using IPoint.Entities;
using System;

namespace BeldeVik.Wizzard.Products.AddProduct
{
    public class StockItem
    {
        private String _colorNombre { get; set; }
        private ValorCategoria _Color { get; set; }
        private Talle _Talle { get; set; }
        private String _TalleNombre { get; set; } 

        public ValorCategoria Color
        {
            get { return _Color; }
            set
            {
                _Color = value;
                // The name is copied at assignment time, so a later change to Valor does not show,
                // and ColorNombre stays null until Color is first set.
                _colorNombre = value != null? value.Valor : "Sin apertura";
            }
        }

        public Talle Talle
        {
            get { return _Talle; }
            set 
            { 
                _Talle = value;
                _TalleNombre = value != null ? value.Nombre : "Sin apertura";
            }
        }
        /// <summary>
        /// These private setters do nothing, so the names change only through the Color and Talle
        /// setters.
        /// </summary>
        public String TalleNombre { get { return _TalleNombre; } private set { ; } }
        public String ColorNombre { get { return _colorNombre; } private set { } }
        public int Cantidad { get; set; }

        public override Boolean Equals(Object obj)
        {
            if(obj is StockItem)
            {
                StockItem item = obj as StockItem;
                // Cantidad is ignored, so items with quantities 2 and 5 for the same Color and
                // Talle are equal; Color and Talle are compared with ==.
                return item.Color == Color && item.Talle == Talle;
            }
            return false;
        }

    }
}
