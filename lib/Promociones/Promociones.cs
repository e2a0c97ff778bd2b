using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.BL.Parser.Elements;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.ParserReglas;

namespace IPoint.Promociones.Commons
{
    public enum PromoActionsEnum
    {
        // Synonyms share a value: an invoice discount, a line discount.
        Descuento, DescuentoTransaccion = Descuento, RebajaTotalFactura = Descuento, DescuentoLinea, RebajaArticulo = DescuentoLinea, PrecioFijo = DescuentoLinea,
        Comision, GastosVendedor, Mensaje
    }

    /// <summary>What a rule gives: a discount or commission amount, on the invoice or on one line.</summary>
    public class PromoAction
    {
        public PromoAction(PromoActionsEnum action, decimal discount)
        {
            Action = action;
            Discount = discount;
        }

        public PromoActionsEnum Action { get; set; }
        public decimal Discount { get; set; }
        public string InvoiceArticleID { get; set; }
        public long PromoID { get; set; }
        public bool ShowMessage { get; set; }
        public string Message { get; set; }
        public object Tag { get; set; }
    }

    /// <summary>A function of the rule editor's list, with the names of its parameters.</summary>
    public class ReglaFuncion
    {
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public string Param1 { get; set; }
        public string Param2 { get; set; }
    }

    /// <summary>Dates a rule reads as DateFunctions.Hoy, DateFunctions.DiaSemana...</summary>
    public class DateFunctions
    {
        public DateTime Hoy => DateTime.Today;
        public decimal DiaSemana => (int)DateTime.Today.DayOfWeek;
        public decimal Dia => DateTime.Today.Day;
        public decimal Mes => DateTime.Today.Month;
        public decimal Anio => DateTime.Today.Year;
        public decimal Hora => DateTime.Now.Hour;
    }

    /// <summary>The objects a rule sees: Factura, the business variables by name, and what the caller adds.</summary>
    public class ContenedorObjetos : Contexto
    {
        public Factura Factura { get; }
        public List<PromoAction> Acciones { get; } = new List<PromoAction>();
        /// <summary>The lines chosen by CADA and how many units of each; null without CADA.</summary>
        public List<(FacturaLinea, decimal)> Seleccion { get; set; }

        public ContenedorObjetos(Factura factura)
        {
            Factura = factura;
            Campos["Factura"] = factura;
        }

        public void setProperty(string nombre, object valor) => Campos[nombre] = valor;

        internal T ConArticulo<T>(FacturaLinea linea, Func<T> f)
        {
            // The current line is named Articulo and Linea.
            Campos.TryGetValue("Articulo", out var antes);
            Campos["Articulo"] = Campos["Linea"] = linea;
            try { return f(); }
            finally { Campos["Articulo"] = Campos["Linea"] = antes; }
        }
    }

    /// <summary>Compiles rules and runs them on an invoice.</summary>
    public class ProcesadorReglas
    {
        static readonly ProcesadorReglas _instance = new ProcesadorReglas();
        public static ProcesadorReglas getInstance() => _instance;

        /// <summary>The container for the invoice; each variable by its Nombre with its first set Valor* property.</summary>
        public ContenedorObjetos CreateContenedorObjetos(Factura factura, IEnumerable<object> variablesNegocio)
        {
            var c = new ContenedorObjetos(factura);
            foreach (var v in variablesNegocio ?? new object[0])
            {
                var props = v.GetType().GetProperties();
                var nombre = props.FirstOrDefault(p => p.Name == "Nombre")?.GetValue(v) as string;
                if (string.IsNullOrWhiteSpace(nombre)) continue;
                c.setProperty(nombre.Replace(" ", ""), props.Where(p => p.Name.StartsWith("Valor")).Select(p => p.GetValue(v)).FirstOrDefault(x => x != null));
            }
            return c;
        }

        /// <summary>Checks the three texts of a rule; throws a BusinessException naming the faulty part.</summary>
        public void Compilar(Promocion p, bool checkOperations)
        {
            Parte("condición", () =>
            {
                if (Parser.Parsear(p.TextoCondicion).Count != 1) throw new BusinessException("La condición debe ser una sola expresión.");
            });
            Parte("CADA", () =>
            {
                var cada = Parser.Parsear(p.TextoCADA);
                if (cada.Count > 1 || cada.Count == 1 && !(cada[0] is Llamada l && Funciones.Cadas.Any(x => string.Equals(l.Nombre, x.Item1, StringComparison.OrdinalIgnoreCase))))
                    throw new BusinessException("Se esperaba CADA(cantidad, condición).");
            });
            Parte("acción", () =>
            {
                var acciones = Parser.Parsear(p.TextoAccion);
                // The editor checks a condition alone (no operation check) with the action left empty.
                if (acciones.Count == 0 && checkOperations) throw new BusinessException("Falta la acción.");
                if (checkOperations)
                    foreach (var a in acciones)
                        if (!(a is Llamada l && Funciones.Buscar(l.Nombre).EsAccion))
                            throw new BusinessException("Cada sentencia debe ser una acción: " + string.Join(", ", Funciones.Todas.Where(f => f.EsAccion).Select(f => f.Codigo)) + ".");
            });
        }

        /// <summary>Whether every action of the rule is one of those named.</summary>
        public bool AccionesSon(Promocion p, params string[] acciones)
            => Parser.Parsear(p.TextoAccion).All(a => a is Llamada l && acciones.Contains(l.Nombre, StringComparer.OrdinalIgnoreCase));

        static void Parte(string nombre, Action a)
        {
            try { a(); }
            catch (BusinessException ex) { throw new BusinessException("Error en la " + nombre + ": " + ex.Message, ex.ExceptionType, ex); }
        }

        /// <summary>
        /// The actions the rule gives on the invoice: none when the condition is false or CADA
        /// selects nothing, null when the rule has no action text.
        /// </summary>
        public List<PromoAction> ExcecutePromo(Promocion promo, Factura factura, ContenedorObjetos fields)
        {
            if (string.IsNullOrWhiteSpace(promo.TextoAccion)) return null;
            Compilar(promo, true);
            var ctx = fields ?? CreateContenedorObjetos(factura, null);
            ctx.Acciones.Clear();
            ctx.Seleccion = null;
            if (!Operaciones.Bool(Parser.Parsear(promo.TextoCondicion)[0].Evaluar(ctx))) return new List<PromoAction>();
            var cada = Parser.Parsear(promo.TextoCADA);
            if (cada.Count == 1 && !Operaciones.Bool(cada[0].Evaluar(ctx))) return new List<PromoAction>();
            foreach (var a in Parser.Parsear(promo.TextoAccion)) a.Evaluar(ctx);
            var result = ctx.Acciones.ToList();
            ctx.Acciones.Clear();
            return result;
        }

        public ReglaPropiedad PropiedadesFactura() => ReglaPropiedad.De("Factura", typeof(Factura));
        public ReglaPropiedad PropiedadesArticulo() => ReglaPropiedad.De("Linea", typeof(FacturaLinea));

        public List<string> OperacionesValidas() => Parser.Operadores.ToList();

        public List<ReglaFuncion> GetFunciones(bool acciones)
            => ParserReglas.Funciones.Todas.Where(f => f.EsAccion == acciones)
                .Select(f => new ReglaFuncion { Codigo = f.Codigo, Descripcion = f.Descripcion, Param1 = f.Parametros.ElementAtOrDefault(0), Param2 = f.Parametros.ElementAtOrDefault(1) })
                .OrderBy(f => f.Codigo).ToList();
    }
}
