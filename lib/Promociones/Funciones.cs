/*
 * The rule language's function table, filled once by the static constructor and looked up by code
 * regardless of case. Each body receives the context and its argument nodes unevaluated, so it
 * decides when and how often to evaluate them. Actions append PromoAction entries to Acciones. The
 * CADA family instead fills Seleccion, which line actions read, so a CADA must run before the line
 * actions it limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.Commons.Exceptions;
using IPoint.Entities;
using IPoint.Promociones.Commons;

namespace IPoint.ParserReglas
{
    /// <summary>A function or action callable from a rule.</summary>
    public class Funcion
    {
        public string Codigo, Descripcion;
        public string[] Parametros;
        public bool EsAccion;
        internal Func<Contexto, List<Nodo>, object> Cuerpo;
        public object Evaluar(Contexto ctx, List<Nodo> args) => Cuerpo(ctx, args);
    }

    /// <summary>The functions and actions of the rule language.</summary>
    public static class Funciones
    {
        static readonly Dictionary<string, Funcion> _todas = new Dictionary<string, Funcion>(StringComparer.OrdinalIgnoreCase);

        public static IEnumerable<Funcion> Todas => _todas.Values;
        /// <summary>
        /// Unknown codes give null, and a null code makes Dictionary.TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public static Funcion Buscar(string codigo) => _todas.TryGetValue(codigo, out var f) ? f : null;

        /// <summary>
        /// Registers through the indexer, so a later registration with the same code replaces the
        /// earlier one. Each entry of Cadas gives a code, a description, whether each article is
        /// counted apart, and whether amount is counted instead of units.
        /// </summary>
        static void F(string codigo, string desc, string[] pars, Func<Contexto, List<Nodo>, object> cuerpo, bool accion = false)
            => _todas[codigo] = new Funcion { Codigo = codigo, Descripcion = desc, Parametros = pars, Cuerpo = cuerpo, EsAccion = accion };

        /// <summary>The functions a rule's CADA part may be: code, description, by same article, by amount.</summary>
        public static readonly (string, string, bool, bool)[] Cadas =
        {
            ("CADA", "Cada x artículos", false, false), ("ForEach", "For Each x", false, false),
            ("CadaMismos", "Cada x artículos iguales", true, false), ("ForEachSame", "For Each x same articles", true, false),
            ("CadaSumaImporte", "Cada suma de importe de los artículos", false, true), ("ForEachAmountSum", "For Each articles amount sum", false, true)
        };

        static decimal N(Contexto c, Nodo n) => Operaciones.Num(n.Evaluar(c));

        // The invoice lines that meet the condition, each evaluated with Articulo set to the line.
        static IEnumerable<FacturaLinea> Lineas(ContenedorObjetos c, Nodo cond)
            => c.Factura.Lineas.Where(l => c.ConArticulo(l, () => Operaciones.Bool(cond.Evaluar(c)))).ToList();

        /// <summary>
        /// Any context that is not a ContenedorObjetos, null included, throws BusinessException.
        /// </summary>
        static ContenedorObjetos C(Contexto c) => c as ContenedorObjetos ?? throw new BusinessException("La regla necesita una factura.");

        // An invoice-level action: its amount from the percentage or the fixed amount.
        static void Total(string codigo, string desc, PromoActionsEnum a, bool porcentaje)
            => F(codigo, desc, new[] { porcentaje ? "porcentaje" : "importe" }, (c, args) =>
            {
                var ctx = C(c);
                var v = N(c, args[0]);
                // Percentages apply to Factura.Total and round to 2 places away from zero: Total
                // 199.99 at 15 gives 29.9985, stored as 30.00. Fixed amounts pass through as
                // given.
                ctx.Acciones.Add(new PromoAction(a, porcentaje ? Math.Round((decimal)ctx.Factura.Total * v / 100, 2, MidpointRounding.AwayFromZero) : v));
                return null;
            }, true);

        // An article-level action on each selected line (all lines without CADA); units is how many of the line's units it takes.
        static void Linea(string codigo, string desc, string par, PromoActionsEnum a, Func<FacturaLinea, decimal, decimal, decimal> importe)
            => F(codigo, desc, new[] { par }, (c, args) =>
            {
                var ctx = C(c);
                var v = N(c, args[0]);
                // With no prior CADA, Seleccion is null and every line counts with its full
                // Cantidad. Entries with 0 units add no action. Amounts round to 2 places away
                // from zero and carry the line's InvoiceArticleID.
                foreach (var s in ctx.Seleccion ?? ctx.Factura.Lineas.Select(l => (l, (decimal)l.Cantidad)).ToList())
                    if (s.Item2 > 0)
                        ctx.Acciones.Add(new PromoAction(a, Math.Round(importe(s.Item1, s.Item2, v), 2, MidpointRounding.AwayFromZero)) { InvoiceArticleID = s.Item1.InvoiceArticleID });
                return null;
            }, true);

        static Funciones()
        {
            F("Max", "El mayor de dos números", new[] { "a", "b" }, (c, a) => Math.Max(N(c, a[0]), N(c, a[1])));
            F("Min", "El menor de dos números", new[] { "a", "b" }, (c, a) => Math.Min(N(c, a[0]), N(c, a[1])));
            F("Abs", "Valor absoluto", new[] { "x" }, (c, a) => Math.Abs(N(c, a[0])));
            // Math.Round on decimal rounds half to even, so Redondear(2.5, 0) gives 2. The places
            // are truncated to int and must be within 0-28, or Math.Round throws.
            F("Redondear", "Redondea a los decimales dados", new[] { "x", "decimales" }, (c, a) => Math.Round(N(c, a[0]), (int)N(c, a[1])));
            // A null on either side counts as empty text, and an empty part is always found.
            F("Contiene", "Si el texto contiene la parte", new[] { "texto", "parte" },
                (c, a) => (a[0].Evaluar(c)?.ToString() ?? "").IndexOf(a[1].Evaluar(c)?.ToString() ?? "", StringComparison.OrdinalIgnoreCase) >= 0);
            F("Cantidad", "Unidades de los artículos que cumplen la condición", new[] { "condición" },
                (c, a) => Lineas(C(c), a[0]).Sum(l => (decimal)l.Cantidad));
            F("Importe", "Importe de los artículos que cumplen la condición", new[] { "condición" },
                (c, a) => Lineas(C(c), a[0]).Sum(l => (decimal)l.Importe));
            // CADA(n, cond): every n units of the matching articles, the cheapest unit of the group is selected.
            // CadaMismos counts the units of each article (SKU) apart; CadaSumaImporte counts n of their amount instead of n units.
            foreach (var (codigo, desc, mismos, importe) in Cadas)
            F(codigo, desc, new[] { "cantidad", "condición" }, (c, a) =>
            {
                // Foreach variables are fresh per iteration, so each registered body keeps its own
                // mismos and importe.
                var ctx = C(c);
                var n = N(c, a[0]);
                if (n <= 0) throw new BusinessException("La cantidad de CADA debe ser mayor que cero.");
                var lineas = Lineas(ctx, a[1]).OrderBy(l => l.PrecioUnitario).ToList();
                // Each CADA call replaces any earlier selection.
                ctx.Seleccion = new List<(FacturaLinea, decimal)>();
                // With mismos there is one group per SKU key, falling back to InvoiceArticleID for
                // lines without one. Otherwise all matching lines form one group.
                foreach (var articulo in lineas.GroupBy(l => mismos ? l.IDSKUEmpresa?.ToString() ?? l.InvoiceArticleID : ""))
                {
                    // Counts whole groups: 7 units with n 3 give 2. With importe, amounts of 250
                    // with n 100 also give 2, and that count is still taken as units.
                    var grupos = Math.Floor(articulo.Sum(l => importe ? (decimal)l.Importe : (decimal)l.Cantidad) / n);
                    foreach (var l in articulo)
                    {
                        // Takes units from the cheapest line first, so lines at 10 x2 and 20 x5
                        // with 2 to take give 2 and 0. Lines left at 0 are still listed.
                        var u = Math.Min(grupos, (decimal)l.Cantidad);
                        grupos -= u;
                        ctx.Seleccion.Add((l, u));
                    }
                }
                // True when at least one unit was selected.
                return ctx.Seleccion.Any(s => s.Item2 > 0);
            });

            Total("Descuento", "Porcentaje de descuento sobre el total", PromoActionsEnum.Descuento, true);
            Total("DescuentoTransaccion", "Porcentaje de descuento sobre el total", PromoActionsEnum.DescuentoTransaccion, true);
            Total("RebajaTotalFactura", "Importe rebajado del total", PromoActionsEnum.RebajaTotalFactura, false);
            Total("Comision", "Porcentaje de comisión sobre el total", PromoActionsEnum.Comision, true);
            Total("GastosVendedor", "Importe de gastos del vendedor", PromoActionsEnum.GastosVendedor, false);
            // Price 50, 2 units and 10 percent give 10.00.
            Linea("DescuentoLinea", "Porcentaje de descuento de los artículos", "porcentaje", PromoActionsEnum.DescuentoLinea,
                (l, u, v) => (decimal)l.PrecioUnitario * u * v / 100);
            // The rebate per unit never exceeds the price: 70 off a price of 50 over 2 units gives
            // 100.
            Linea("RebajaArticulo", "Importe rebajado de cada artículo", "importe", PromoActionsEnum.RebajaArticulo,
                (l, u, v) => Math.Min(v, (decimal)l.PrecioUnitario) * u);
            // Reduces down to the fixed price and never below 0: price 50, fixed 30 and 2 units
            // give 40; a price of 20 gives 0.
            Linea("PrecioFijo", "Precio fijo de los artículos", "precio", PromoActionsEnum.PrecioFijo,
                (l, u, v) => Math.Max(0, (decimal)l.PrecioUnitario - v) * u);
            F("Mensaje", "Muestra el mensaje de la promoción", new string[0], (c, a) =>
            {
                // A zero-amount action flagged to show the promotion's message.
                C(c).Acciones.Add(new PromoAction(PromoActionsEnum.Mensaje, 0) { ShowMessage = true });
                return null;
            }, true);
            // Registered as an action but adds nothing to Acciones.
            F("NaDa", "Ninguna acción", new string[0], (c, a) => null, true);
        }
    }
}
