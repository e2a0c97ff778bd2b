/*
 * Chooses the editor template for a DevExpress grid cell from the parameter type of the row that
 * the cell edits. The seven templates are passed in once through the constructor and kept in
 * fields. SelectTemplate reads the row's Tipo and returns the matching template, or falls back to
 * the base selector.
 */
using DevExpress.Xpf.Grid;
using IPoint.Commons.Utils;
using IPoint.Entities;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Mantenimientos
{
    public class MtoConsultaSQLDefaultTemplate : DataTemplateSelector
    {
        private DataTemplate DefaultString;
        private DataTemplate DefaultInt;
        private DataTemplate DefaultLong;
        private DataTemplate DefaultDecimal;
        private DataTemplate DefaultFecha;
        private DataTemplate DefaultBool;
        private DataTemplate DefaultEntidad;

        /// <summary>
        /// Each template is stored exactly as given, with no null check, so a null argument is
        /// later returned for every type that maps to it.
        /// </summary>
        public MtoConsultaSQLDefaultTemplate(DataTemplate dtString, DataTemplate dtInt, DataTemplate dtLong, DataTemplate dtDecimal, DataTemplate dtFecha, DataTemplate dtBool, DataTemplate dtEntidad)
        {
            DefaultString = dtString;
            DefaultInt = dtInt;
            DefaultLong = dtLong;
            DefaultDecimal = dtDecimal;
            DefaultFecha = dtFecha;
            DefaultBool = dtBool;
            DefaultEntidad = dtEntidad;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is EditGridCellData cellData)
            {
                // A row that is not a ConsultaSQLParam gives null here and goes to the base
                // selector.
                var row = cellData.RowData.Row as ConsultaSQLParam;
                if (row != null)
                {
                    switch (row.Tipo)
                    {
                        case TipoParametroConsultaSQL.Bool: return DefaultBool;
                        case TipoParametroConsultaSQL.Decimal: return DefaultDecimal;
                        case TipoParametroConsultaSQL.Entidad: return DefaultEntidad;
                        // Fecha and FechaHora share one template.
                        case TipoParametroConsultaSQL.Fecha:
                        case TipoParametroConsultaSQL.FechaHora: return DefaultFecha;
                        case TipoParametroConsultaSQL.Int: return DefaultInt;
                        case TipoParametroConsultaSQL.Long: return DefaultLong;
                        case TipoParametroConsultaSQL.String: return DefaultString;
                        // TextArea and Lista reuse the String template, so these three types get
                        // the same editor.
                        case TipoParametroConsultaSQL.TextArea: return DefaultString;
                        case TipoParametroConsultaSQL.Lista: return DefaultString;
                    }
                }
            }

            // Reached for items that are not grid cells, for non-parameter rows, and for any Tipo
            // the switch does not list.
            return base.SelectTemplate(item, container);
        }
    }
}
