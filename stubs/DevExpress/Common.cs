// Stand-in for DevExpress WPF (part A): helpers shared by the grid, pivot and editor stand-ins.
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DevExpress
{
    internal static class AUtil
    {
        public static DependencyProperty Reg<TOwner, T>(string name, T def = default, Action<TOwner, DependencyPropertyChangedEventArgs> cb = null, bool twoWay = false) where TOwner : DependencyObject =>
            DependencyProperty.Register(name, typeof(T), typeof(TOwner), new FrameworkPropertyMetadata(def,
                twoWay ? FrameworkPropertyMetadataOptions.BindsTwoWayByDefault : FrameworkPropertyMetadataOptions.None,
                cb == null ? null : new PropertyChangedCallback((d, e) => cb((TOwner)d, e))));

        public static void Bind(DependencyObject target, DependencyProperty tp, object source, string path, BindingMode mode = BindingMode.OneWay, IValueConverter conv = null) =>
            BindingOperations.SetBinding(target, tp, new Binding(path) { Source = source, Mode = mode, Converter = conv, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

        // Reads a dotted property path ("Precio.SKUEmpresa.Codigo") from an object.
        // A column Binding's path "RowData.Row.X" names the row's X (cells here bind to the row itself).
        public static string RowPath(string path) => path != null && path.StartsWith("RowData.Row.") ? path.Substring(12) : path;

        public static object GetPath(object o, string path)
        {
            path = RowPath(path);
            if (string.IsNullOrEmpty(path)) return o;
            foreach (var p in path.Split('.'))
            {
                if (o == null) return null;
                if (o is System.Data.DataRowView rv) { o = rv.Row.Table.Columns.Contains(p) ? rv[p] : null; continue; }
                var pi = o.GetType().GetProperty(p);
                o = pi?.GetValue(o, null);
            }
            return o is DBNull ? null : o;
        }

        public static void SetPath(object o, string path, object value)
        {
            path = RowPath(path);
            if (string.IsNullOrEmpty(path)) return;
            int i = path.LastIndexOf('.');
            if (i > 0) { o = GetPath(o, path.Substring(0, i)); path = path.Substring(i + 1); }
            if (o is System.Data.DataRowView rv) { rv[path] = value ?? DBNull.Value; return; }
            var pi = o?.GetType().GetProperty(path);
            if (pi == null || !pi.CanWrite) return;
            pi.SetValue(o, ChangeType(value, pi.PropertyType), null);
        }

        public static object ChangeType(object v, Type t)
        {
            if (v == null || t == null || t.IsInstanceOfType(v)) return v;
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (v is string s && s.Length == 0) return null;
            try { return u.IsEnum ? Enum.Parse(u, v.ToString()) : Convert.ChangeType(v, u); } catch { return v; }
        }

        public static IList AsList(object source) => source is System.ComponentModel.IListSource ls ? ls.GetList() : source as IList ?? (source as IEnumerable)?.Cast<object>().ToList();

        public sealed class RefEq : System.Collections.Generic.IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
        }
    }
}
