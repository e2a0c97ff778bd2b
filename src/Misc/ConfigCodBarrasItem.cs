/*
 * Builds the item tree for barcode configuration. Plain items come from a type and a value. A
 * non-draggable root item, labelled from resources, holds the non-deleted categories that have a
 * matching structure in the management unit's inherited structures. Each category item recurses
 * into its own non-deleted children the same way and keeps its matching structure for
 * IsCategoriaDefineSKU.
 */
using IPoint.Commons.Utils;
using IPoint.Entities;
using BeldeVik.Properties;
using System.Collections.Generic;  

namespace BeldeVik.Misc
{
    public class ConfigCodBarrasItem
    {
        /// <summary>
        /// Assigned only by the category constructor, together with Categoria, so
        /// IsCategoriaDefineSKU reads it only on items where it was set.
        /// </summary>
        private EstructuraUnidadGestion EstructuraCategoriaUG;

        public TipoItemCodigo Tipo { get; set; }  

        public string Value { get; set; }  

        public CategoriaProducto Categoria { get; set; }

        /// <summary>
        /// Null for items built from a type and value; an empty list for the root and for
        /// categories without eligible children.
        /// </summary>
        public List<ConfigCodBarrasItem> ValueList { get; set; }

        public bool CanDrag { get; set; }

        public bool IsCategoriaDefineSKU 
        { 
            get 
            {
                // Plain items and the root have no category, so they report false.
                if (Categoria == null) return false;
                else return EstructuraCategoriaUG.DefineSKU;
            } 
        }  
         
        public ConfigCodBarrasItem(TipoItemCodigo tipo, string value)
        {
            CanDrag = true;
            Tipo = tipo;
            Value = value;
        }

        /// <summary>
        /// Root item: it cannot be dragged, and only its children, one per eligible top-level
        /// category, carry category data.
        /// </summary>
        public ConfigCodBarrasItem(List<CategoriaProducto> categorias, UnidadGestion ug)     
        { 
            CanDrag = false;
            Tipo = TipoItemCodigo.Texto;
            Value = Labels.ConfigCodBarras_Categorias;

            ValueList = new List<ConfigCodBarrasItem>();
            
            foreach (CategoriaProducto cat in categorias)
            {
                if (cat.Borrado == false)
                {
                    foreach (EstructuraUnidadGestion estructura in ug.EstructurasUnidadesGestionHeredadas)
                    {
                        // Only the first matching structure is used. A category with no match is
                        // dropped together with its whole subtree.
                        if (estructura.IDCategoria == cat.IDCategoriaProducto)
                        {
                            this.ValueList.Add(new ConfigCodBarrasItem(cat, ug, estructura));
                            break;
                        }
                    }
                }
            }
        }

        private ConfigCodBarrasItem(CategoriaProducto cp, UnidadGestion ug, EstructuraUnidadGestion estuctura)
        {
            CanDrag = true;
            Tipo = TipoItemCodigo.Categoria;
            Value = cp.Nombre;
            Categoria = cp;
            ValueList = new List<ConfigCodBarrasItem>();

            EstructuraCategoriaUG = estuctura;

            // Recursion with the same management unit, so children are filtered by the same
            // inherited structures.
            foreach (CategoriaProducto child in cp.CategoriasHijas)
            {
                if (child.Borrado == false)
                {
                    foreach (EstructuraUnidadGestion estructura in ug.EstructurasUnidadesGestionHeredadas)
                    {
                        if (estructura.IDCategoria == child.IDCategoriaProducto)
                        { 
                            this.ValueList.Add(new ConfigCodBarrasItem(child, ug, estructura));
                            break;
                        }
                    }
                }
            }
        }
    }
}
