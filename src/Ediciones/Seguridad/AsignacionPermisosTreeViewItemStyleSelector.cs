/*
 * Chooses tree item styles from an AsignacionPermisos view's resources, by item type.
 */
using BeldeVik.Ediciones.Seguridad;
using System.Windows;
using System.Windows.Controls;
using IPoint.Entities;

namespace BeldeVik.Ediciones.Seguridad
{
    public class AsignacionPermisosTreeViewItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// Must be set before SelectStyle, which dereferences it.
        /// </summary>
        public  AsignacionPermisos Mto { get; set; }
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // GrupoComercial items get rootStyle and all others get childStyle; a missing or
            // non-Style resource gives null.
            if (item is GrupoComercial)
                return (Mto.Resources["rootStyle"] as Style);
            else
                return (Mto.Resources["childStyle"] as Style);
        }
    }
}
