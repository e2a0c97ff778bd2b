using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Entities;

namespace IPoint.Commons.BL.Parser.Elements
{
    /// <summary>A name a rule can read (Factura.Total, Linea.Producto.Codigo...), with the names under it.</summary>
    public class ReglaPropiedad
    {
        public string Codigo { get; set; }
        public string Tip { get; set; }
        /// <summary>Whether the name is a value a rule can use (a reference node is not).</summary>
        public bool IsEnabled { get; set; }
        public List<ReglaPropiedad> Hijos { get; set; } = new List<ReglaPropiedad>();

        static bool EsValor(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime);
        }

        /// <summary>The tree of the type's values, one level into its references; keys and screen state are left out.</summary>
        public static ReglaPropiedad De(string raiz, Type tipo, int niveles = 1)
        {
            var nodo = new ReglaPropiedad { Codigo = raiz, Tip = tipo.Name, IsEnabled = false };
            foreach (var p in tipo.GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.Name != "ID" && !p.Name.StartsWith("ID")
                                                                && p.Name != "ChangeTracker").OrderBy(p => p.Name))
            {
                if (EsValor(p.PropertyType))
                    nodo.Hijos.Add(new ReglaPropiedad { Codigo = raiz + "." + p.Name, Tip = p.Name, IsEnabled = true });
                else if (niveles > 0 && typeof(EntityBase).IsAssignableFrom(p.PropertyType))
                    nodo.Hijos.Add(De(raiz + "." + p.Name, p.PropertyType, niveles - 1));
            }
            return nodo;
        }
    }
}
