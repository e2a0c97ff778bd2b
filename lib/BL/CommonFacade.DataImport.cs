using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        public List<DataImportFormat> GetAllDataImportFormats(DataImportType type, QueryHelper qh = null)
            => Filter<DataImportFormat>(qh, false, "\"Type\" = @p0", type).OrderBy(x => x.Name).ToList();

        public void SaveDataImportFormat(DataImportFormat e)
        {
            if (string.IsNullOrWhiteSpace(e.Name))
                throw new BusinessException("Ingrese un nombre para el formato", ExceptionType.BusinessRulesViolatedException);
            SaveObject(e);
        }

        /// <summary>
        /// Reads a delimited file laid out as the format says and returns one row per non-blank line.
        /// Columns whose field the format's type does not offer are skipped. Lines that are short,
        /// miss a required field or hold a bad value are all reported in one BusinessException.
        /// </summary>
        public List<EntitySelectionData> ParseDataFile(string path, DataImportFormat format, bool ignoreFirstLine = false)
        {
            if (string.IsNullOrWhiteSpace(format?.Fields))
                throw new BusinessException("El formato no tiene campos definidos", ExceptionType.BusinessRulesViolatedException);
            var tipo = format.GetImportData(GetAllEmptyObject<CategoriaProducto>());
            var ofrecidos = tipo.GetFields().GroupBy(x => x.Nombre).ToDictionary(g => g.Key, g => g.First()); // two categories may share a name
            var columnas = format.Fields.Split(',');
            var separador = string.IsNullOrEmpty(format.FieldSeparator) ? "," : format.FieldSeparator;
            var filas = new List<EntitySelectionData>();
            var errores = new List<string>();
            var lineas = File.ReadAllLines(path);
            // The template the format screen exports starts with the format's own fields as a header.
            if (lineas.Length > 0 && lineas[0].Trim() == string.Join(separador, columnas)) ignoreFirstLine = true;
            for (int n = ignoreFirstLine ? 1 : 0; n < lineas.Length; n++)
            {
                if (string.IsNullOrWhiteSpace(lineas[n])) continue;
                var celdas = lineas[n].Split(new[] { separador }, StringSplitOptions.None);
                try
                {
                    if (celdas.Length < columnas.Length)
                        throw new FormatException("tiene " + celdas.Length + " campos y el formato " + columnas.Length);
                    var valores = new Dictionary<string, string>();
                    for (int i = 0; i < columnas.Length; i++)
                        if (ofrecidos.ContainsKey(columnas[i])) valores[columnas[i]] = celdas[i].Trim().Trim('"');
                    var falta = ofrecidos.Values.FirstOrDefault(f => f.Requerido && string.IsNullOrWhiteSpace(valores.TryGetValue(f.Nombre, out var s) ? s : null));
                    if (falta != null) throw new FormatException("falta el campo " + falta.Nombre);
                    filas.Add(tipo.CreateRow(valores));
                }
                catch (FormatException ex)
                {
                    errores.Add("Línea " + (n + 1) + ": " + ex.Message);
                }
            }
            if (errores.Count > 0)
                throw new BusinessException(string.Join(Environment.NewLine, errores), ExceptionType.BusinessRulesViolatedException);
            return filas;
        }
    }
}
