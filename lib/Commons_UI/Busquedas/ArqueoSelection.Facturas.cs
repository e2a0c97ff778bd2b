using System;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Entities;

namespace IPoint.Commons.UI.Busquedas
{
    public partial class ArqueoSelection
    {
        /// <summary>The cash counts of the branch between the dates, only the register's when one is given, searched on open.</summary>
        public static ArqueoSelection GetInstance(IIPointApp app, DateTime desde, DateTime hasta, long idSucursal, long? idCaja)
        {
            var sel = new ArqueoSelection(app, SelectionType.ViewSelection);
            sel._layout.FechaDesde = desde;
            sel._layout.FechaHasta = hasta;
            sel._sucursal = new EntityID<Sucursal>(idSucursal);
            if (idCaja != null) sel._caja = new EntityID<Caja>(idCaja.Value);
            return sel;
        }
    }
}
