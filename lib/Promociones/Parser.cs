/*
 * Turns rule text into a tree of nodes and evaluates that tree against a Contexto of named
 * objects. The Parser constructor splits the text into tokens, and Parsear runs a recursive
 * descent over them, one method per precedence level, building Constante, Ruta, Unario, Binario
 * and Llamada nodes. Evaluation is a separate step: each node's Evaluar reads the context,
 * Operaciones does the conversions, arithmetic and comparisons, and Funciones supplies the named
 * calls. Errors in either step surface as BusinessException with a message meant for the user.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using IPoint.Commons.Exceptions;
using IPoint.Entities;

namespace IPoint.ParserReglas
{
    /// <summary>A parsed piece of a rule.</summary>
    public abstract class Nodo
    {
        /// <summary>
        /// A node computes its value on demand, so one parsed tree can be evaluated again against
        /// different contexts.
        /// </summary>
        public abstract object Evaluar(Contexto ctx);
    }

    class Constante : Nodo
    {
        /// <summary>
        /// Holds a decimal for a numeric literal, a string without its quotes for a text, or a bool
        /// for true/verdadero and false/falso.
        /// </summary>
        public object Valor;
        public override object Evaluar(Contexto ctx) => Valor;
    }

    /// <summary>A dotted name: a field of the container (Factura, Articulo, a variable...) and its properties.</summary>
    class Ruta : Nodo
    {
        /// <summary>
        /// The name split at its dots. The first part is a key of Contexto.Campos and the rest are
        /// property names, all matched ignoring case.
        /// </summary>
        public string[] Partes;
        public override object Evaluar(Contexto ctx)
        {
            if (!ctx.Campos.TryGetValue(Partes[0], out var v))
                throw new BusinessException("Campo desconocido: " + Partes[0]);
            for (int i = 1; i < Partes.Length; i++)
            {
                // A null anywhere along the path makes the whole path null instead of failing, so
                // a comparison can still run against it.
                if (v == null) return null;
                var prop = v.GetType().GetProperties().FirstOrDefault(x => string.Equals(x.Name, Partes[i], StringComparison.OrdinalIgnoreCase));
                if (prop == null && v is FacturaLinea l)
                {
                    // A line's other values (categories, product properties) are in its Properties under "Linea.<name>".
                    var key = "Linea." + string.Join(".", Partes.Skip(i));
                    var kv = l.Properties.FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
                    // A found entry ends the walk and its value is returned as is. kv.Key is null
                    // only when FirstOrDefault found no match.
                    if (kv.Key != null) return kv.Value;
                }
                // Reached when neither a property nor a Properties entry matches the part.
                if (prop == null) throw new BusinessException("Propiedad desconocida: " + string.Join(".", Partes));
                v = prop.GetValue(v);
            }
            return v;
        }
    }

    class Unario : Nodo
    {
        public string Op;
        public Nodo A;
        /// <summary>
        /// Op is either "-" (negating a number) or "NOT" (negating a condition). Any Op other than
        /// "-" is treated as NOT.
        /// </summary>
        public override object Evaluar(Contexto ctx)
            => Op == "-" ? (object)(-Operaciones.Num(A.Evaluar(ctx))) : !Operaciones.Bool(A.Evaluar(ctx));
    }

    class Binario : Nodo
    {
        public string Op;
        public Nodo A, B;
        public override object Evaluar(Contexto ctx)
        {
            // AND and OR short-circuit, so B is not evaluated when A already decides the result.
            // In "X <> 0 Y 10 / X > 1", the division never runs when X is 0.
            if (Op == "AND") return Operaciones.Bool(A.Evaluar(ctx)) && Operaciones.Bool(B.Evaluar(ctx));
            if (Op == "OR") return Operaciones.Bool(A.Evaluar(ctx)) || Operaciones.Bool(B.Evaluar(ctx));
            // Every other operator evaluates both sides before applying.
            return Operaciones.Aplicar(Op, A.Evaluar(ctx), B.Evaluar(ctx));
        }
    }

    /// <summary>A call of a function or an action: Nombre(arg, ...).</summary>
    public class Llamada : Nodo
    {
        public string Nombre;
        public List<Nodo> Args = new List<Nodo>();
        public override object Evaluar(Contexto ctx)
        {
            // The function is looked up again at each evaluation. The arguments are handed over as
            // unevaluated nodes, so the function decides which of them to evaluate and when.
            var f = Funciones.Buscar(Nombre) ?? throw new BusinessException("Función desconocida: " + Nombre);
            return f.Evaluar(ctx, Args);
        }
    }

    /// <summary>What a rule is evaluated against: the named objects and, inside a CADA or an aggregate, the current article.</summary>
    public class Contexto
    {
        /// <summary>
        /// Keys match ignoring case, just as the later parts of a Ruta do.
        /// </summary>
        public Dictionary<string, object> Campos = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    }

    static class Operaciones
    {
        internal static decimal Num(object v)
        {
            // A missing value counts as 0, so arithmetic on a null path still gives a number.
            if (v == null) return 0;
            // Booleans are refused instead of being turned into 1 or 0.
            if (v is bool) throw new BusinessException("Se esperaba un número.");
            if (v is string s)
                return decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : throw new BusinessException("No es un número: " + s);
            return Convert.ToDecimal(v, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Only a real bool counts; a null or a number used as a condition throws.
        /// </summary>
        internal static bool Bool(object v) => v is bool b ? b : throw new BusinessException("Se esperaba una condición (verdadero o falso).");

        static bool EsNumero(object v) => v is int || v is long || v is decimal || v is double || v is float || v is short;

        /// <summary>
        /// The arithmetic operators return at once. The comparison operators share one three-way
        /// result c that is computed below.
        /// </summary>
        internal static object Aplicar(string op, object a, object b)
        {
            switch (op)
            {
                // If either side is a string, + joins them as text, so "Talle " + 5 gives "Talle
                // 5". Otherwise both sides go through Num.
                case "+": return a is string || b is string ? (object)(a + "" + b) : Num(a) + Num(b);
                case "-": return Num(a) - Num(b);
                case "*": return Num(a) * Num(b);
                case "/":
                    // The divisor is checked after conversion, so a null divisor also counts as
                    // zero.
                    var d = Num(b);
                    if (d == 0) throw new BusinessException("División por cero.");
                    return Num(a) / d;
            }
            int c;
            // A number on either side makes the comparison numeric, so the text "10" against 9
            // becomes 10 against 9, and a non-numeric text throws in Num. Next, two dates compare
            // as dates. A bool on either side only tests equality: c is 0 or 1, so < is never
            // true. Anything else compares as text ignoring case, with null before any text.
            if (EsNumero(a) || EsNumero(b)) c = Num(a).CompareTo(Num(b));
            else if (a is DateTime da && b is DateTime db) c = da.CompareTo(db);
            else if (a is bool || b is bool) c = Equals(a, b) ? 0 : 1;
            else c = string.Compare(a?.ToString(), b?.ToString(), StringComparison.OrdinalIgnoreCase);
            switch (op)
            {
                case "=": return c == 0;
                case "<>": return c != 0;
                case "<": return c < 0;
                case ">": return c > 0;
                case "<=": return c <= 0;
                // Only ">=" reaches the default, because Comparacion builds no other operator.
                default: return c >= 0;
            }
        }
    }

    /// <summary>
    /// Parses rule text: numbers, "texts", dotted names, + - * /, = &lt;&gt; &lt; &gt; &lt;= &gt;=,
    /// AND/Y, OR/O, NOT/NO, parentheses, calls Nombre(a, b); statements separated by ';'.
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// Filled once by the constructor. _pos is the index of the next unread token.
        /// </summary>
        readonly List<string> _tokens = new List<string>();
        int _pos;

        public static readonly string[] Operadores = { "+", "-", "*", "/", "=", "<>", "<", ">", "<=", ">=", "AND", "OR", "NOT", "(x)", "\"texto\"" };

        Parser(string texto)
        {
            int i = 0;
            // Each pass reads one token: a quoted text with its quotes, a number, a name, a
            // two-character operator or a single symbol. Whitespace only separates tokens.
            while (i < texto.Length)
            {
                char ch = texto[i];
                if (char.IsWhiteSpace(ch)) { i++; continue; }
                int start = i;
                if (ch == '"')
                {
                    // A text has no escape for a quote inside it; it ends at the next quote.
                    i = texto.IndexOf('"', i + 1);
                    if (i < 0) throw new BusinessException("Falta cerrar las comillas.");
                    // ++i moves past the closing quote, so the token keeps both quotes, which is
                    // how Primario recognises a text.
                    _tokens.Add(texto.Substring(start, ++i - start));
                }
                else if (char.IsDigit(ch))
                {
                    while (i < texto.Length && (char.IsDigit(texto[i]) || texto[i] == '.')) i++;
                    // The run of digits and dots is not checked here. A token such as "1.2.3" is
                    // rejected later in Primario.
                    _tokens.Add(texto.Substring(start, i - start));
                }
                else if (char.IsLetter(ch) || ch == '_')
                {
                    while (i < texto.Length && (char.IsLetterOrDigit(texto[i]) || texto[i] == '_' || texto[i] == '.')) i++;
                    // Dots belong to the name, so "Factura.Total" is one token, later split into a
                    // Ruta.
                    _tokens.Add(texto.Substring(start, i - start));
                }
                else if ((ch == '<' || ch == '>' || ch == '!') && i + 1 < texto.Length && (texto[i + 1] == '=' || (ch == '<' && texto[i + 1] == '>')))
                {
                    // "!=" is stored as "<>", so the rest of the parser only ever sees "<>". A
                    // lone "!" falls through to the invalid-character error.
                    _tokens.Add(texto.Substring(i, 2) == "!=" ? "<>" : texto.Substring(i, 2));
                    i += 2;
                }
                else if ("+-*/=<>(),;".IndexOf(ch) >= 0) { _tokens.Add(ch.ToString()); i++; }
                else throw new BusinessException("Carácter no válido: " + ch);
            }
        }

        /// <summary>The statements of the text (one for a condition); empty text gives none.</summary>
        public static List<Nodo> Parsear(string texto)
        {
            // A null text is treated as empty and gives no statements.
            var p = new Parser(texto ?? "");
            var list = new List<Nodo>();
            while (p._pos < p._tokens.Count)
            {
                // Empty statements, such as a trailing or doubled ';', are skipped.
                if (p.Ver() == ";") { p._pos++; continue; }
                list.Add(p.Expresion());
                // Each statement must end at ';' or at the end of the text. Leftover tokens stop
                // the parse here, as in "a = b = c", because Comparacion takes only one operator.
                if (p._pos < p._tokens.Count && p.Ver() != ";")
                    throw new BusinessException("Se esperaba el fin de la expresión en '" + p.Ver() + "'.");
            }
            return list;
        }

        /// <summary>
        /// Returns null past the end, which the other helpers treat as the end of the text.
        /// </summary>
        string Ver() => _pos < _tokens.Count ? _tokens[_pos] : null;
        /// <summary>
        /// Matching ignores case, so AND, and, Y and y all work as the same keyword.
        /// </summary>
        bool Es(params string[] t) => Ver() != null && t.Any(x => string.Equals(x, Ver(), StringComparison.OrdinalIgnoreCase));
        /// <summary>
        /// Returns the current token without advancing; callers move _pos themselves.
        /// </summary>
        string Tomar() => Ver() ?? throw new BusinessException("La expresión está incompleta.");

        void Esperar(string t)
        {
            // Unlike Es, this comparison is exact; it is used only for punctuation.
            if (Ver() != t) throw new BusinessException("Se esperaba '" + t + "'" + (Ver() == null ? " al final." : " en '" + Ver() + "'."));
            _pos++;
        }

        /// <summary>
        /// Precedence from lowest to highest is OR, AND, NOT, a single comparison, + and -, * and
        /// /, then unary minus and primaries. For example, "a + b * 2 &gt; 10 O NO c" groups as ((a
        /// + (b * 2)) &gt; 10) OR (NOT c).
        /// </summary>
        Nodo Expresion() => O();

        Nodo O()
        {
            var n = Y();
            // The loop builds a left-leaning chain: a O b O c becomes (a OR b) OR c.
            while (Es("OR", "O")) { _pos++; n = new Binario { Op = "OR", A = n, B = Y() }; }
            return n;
        }

        Nodo Y()
        {
            var n = No();
            while (Es("AND", "Y")) { _pos++; n = new Binario { Op = "AND", A = n, B = No() }; }
            return n;
        }

        Nodo No()
        {
            // NOT covers a whole comparison, so "NO a = b" means NOT (a = b). It can repeat, as in
            // "NO NO a".
            if (Es("NOT", "NO")) { _pos++; return new Unario { Op = "NOT", A = No() }; }
            return Comparacion();
        }

        Nodo Comparacion()
        {
            var n = Suma();
            // An if rather than a loop, so comparisons do not chain.
            if (Es("=", "<>", "<", ">", "<=", ">=")) { var op = Tomar(); _pos++; n = new Binario { Op = op, A = n, B = Suma() }; }
            return n;
        }

        Nodo Suma()
        {
            var n = Producto();
            // Tomar reads the operator before _pos moves past it, so a - b - c becomes (a - b) -
            // c.
            while (Es("+", "-")) { var op = Tomar(); _pos++; n = new Binario { Op = op, A = n, B = Producto() }; }
            return n;
        }

        Nodo Producto()
        {
            var n = Primario();
            while (Es("*", "/")) { var op = Tomar(); _pos++; n = new Binario { Op = op, A = n, B = Primario() }; }
            return n;
        }

        Nodo Primario()
        {
            var t = Tomar();
            _pos++;
            // Unary minus binds tighter than * and /, so "-2 * 3" is (-2) * 3.
            if (t == "-") return new Unario { Op = "-", A = Primario() };
            // A parenthesis restarts at the lowest precedence.
            if (t == "(") { var n = Expresion(); Esperar(")"); return n; }
            // Strips the surrounding quotes.
            if (t.StartsWith("\"")) return new Constante { Valor = t.Substring(1, t.Length - 2) };
            // Numbers become decimal constants, parsed with the invariant culture.
            if (char.IsDigit(t[0]))
                return new Constante { Valor = decimal.TryParse(t, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : throw new BusinessException("Número no válido: " + t) };
            // Any non-name token left at this point is a misplaced symbol, such as ")" or ",".
            if (!(char.IsLetter(t[0]) || t[0] == '_')) throw new BusinessException("No se esperaba '" + t + "'.");
            // These literal words are matched in any case, so no field can be reached under these
            // names.
            if (string.Equals(t, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(t, "verdadero", StringComparison.OrdinalIgnoreCase)) return new Constante { Valor = true };
            if (string.Equals(t, "false", StringComparison.OrdinalIgnoreCase) || string.Equals(t, "falso", StringComparison.OrdinalIgnoreCase)) return new Constante { Valor = false };
            // A bare name of an action without parameters is its call.
            if (Ver() != "(") return Funciones.Buscar(t) is Funcion f0 && f0.EsAccion && f0.Parametros.Length == 0 ? new Llamada { Nombre = t } : (Nodo)new Ruta { Partes = t.Split('.') };
            _pos++;
            var call = new Llamada { Nombre = t };
            // The function must exist at parse time, so a misspelt call fails before any
            // evaluation.
            if (Funciones.Buscar(t) == null) throw new BusinessException("Función desconocida: " + t);
            // An empty list such as "f()" skips the argument loop.
            if (Ver() != ")")
                while (true)
                {
                    call.Args.Add(Expresion());
                    if (Ver() == ",") { _pos++; continue; }
                    break;
                }
            Esperar(")");
            var f = Funciones.Buscar(t);
            // The argument count must equal the declared parameters exactly.
            if (call.Args.Count != f.Parametros.Length)
                throw new BusinessException(t + " lleva " + f.Parametros.Length + " parámetro(s).");
            return call;
        }
    }
}
