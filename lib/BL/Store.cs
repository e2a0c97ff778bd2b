/*
 * Maps entity classes onto PostgreSQL tables by naming convention and runs every read, write and
 * delete for them. The column catalogue is read once, and each class's map is built on first use
 * and cached. Both caches are shared by all threads under one lock. A read puts rows into the
 * helper's identity map and loads each member with one batched query per level. It then links
 * references among everything the helper holds. A save walks the object graph in one transaction,
 * runs join rows at the end, and accepts snapshots and tracker states only after the commit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using IPoint.Common.BL.Utils;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Properties;
using IPoint.Entities;
using Npgsql;

namespace IPoint.BL
{
    /// <summary>How a child collection is stored: a key column in the child's table, or a join table.</summary>
    class CollectionMap
    {
        public PropertyInfo Property;
        public Type ItemType;
        /// <summary>
        /// Exactly one form is filled in: FkColumn for a key in the child's table, or JoinTable
        /// with its parent and child key columns.
        /// </summary>
        public string FkColumn, JoinTable, JoinParent, JoinChild;
    }

    /// <summary>A class and its table: table "Class", key "IDClass", one column per property.</summary>
    class EntityMap
    {
        public Type Type;
        public string Table, Key;
        /// <summary>
        /// Writable properties not starting with ID that have a column and are neither entities nor
        /// collections, keyed by name.
        /// </summary>
        public Dictionary<string, PropertyInfo> Scalars;
        /// <summary>Columns ID&lt;X&gt; other than the key; their values live in the entity's key table.</summary>
        public List<string> Fks;
        /// <summary>
        /// Writable entity-typed properties, whether or not a column stores their key; reads fill
        /// them and saves visit them before the row.
        /// </summary>
        public List<PropertyInfo> Refs;
        public List<CollectionMap> Collections;
    }

    /// <summary>
    /// The generic store over PostgreSQL: reads the catalogue once and maps each entity class to
    /// its table by reflection. Loads one level of references and child collections, more by
    /// include paths; saves an entity with its new or changed references and its child collections, join rows last.
    /// </summary>
    static class Store
    {
        static readonly object _lock = new object();
        /// <summary>
        /// Read on first use and kept for the life of the process.
        /// </summary>
        static Dictionary<string, List<string>> _tables;
        static readonly Dictionary<Type, EntityMap> _maps = new Dictionary<Type, EntityMap>();
        /// <summary>
        /// Thread-static, so reads on different threads each collect their own entities for Link.
        /// </summary>
        [ThreadStatic] static List<EntityBase> _read; // the entities one GetAll reads
        /// <summary>
        /// A weak table, so a snapshot doesn't keep its entity alive; Differs compares against it.
        /// </summary>
        static readonly ConditionalWeakTable<EntityBase, object[]> _stored = new ConditionalWeakTable<EntityBase, object[]>(); // the columns as read or saved

        /// <summary>
        /// Quoting keeps PostgreSQL from folding the mixed-case names to lower case.
        /// </summary>
        internal static string Q(string identifier) => "\"" + identifier + "\"";

        static Dictionary<string, List<string>> Tables(QueryHelper qh)
        {
            lock (_lock)
            {
                // Built under the lock, so two first calls don't both read the catalogue.
                if (_tables == null)
                    _tables = Rows(qh, "SELECT table_name, column_name FROM information_schema.columns " +
                                       "WHERE table_schema = current_schema() ORDER BY table_name, ordinal_position")
                        .GroupBy(r => (string)r["table_name"])
                        .ToDictionary(g => g.Key, g => g.Select(r => (string)r["column_name"]).ToList());
                return _tables;
            }
        }

        static bool IsEntity(Type t) => typeof(EntityBase).IsAssignableFrom(t);
        static bool IsCollection(Type t) => typeof(ITrackableCollection).IsAssignableFrom(t);

        internal static EntityMap Map(QueryHelper qh, Type t)
        {
            var tables = Tables(qh);
            lock (_lock)
            {
                // A cached map is returned as is; a class with no table of its own name is a
                // programming error.
                if (_maps.TryGetValue(t, out var m)) return m;
                if (!tables.TryGetValue(t.Name, out var columns))
                    throw new ErrorDeProgramacionException("No existe la tabla \"" + t.Name + "\".");
                var props = t.GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToList();
                m = new EntityMap { Type = t, Table = t.Name, Key = "ID" + t.Name };
                // The key column is never treated as a scalar or a foreign key.
                var stored = columns.Where(c => c != m.Key).ToList();
                m.Scalars = props.Where(p => p.CanWrite && !p.Name.StartsWith("ID") && stored.Contains(p.Name)
                                             && !IsEntity(p.PropertyType) && !IsCollection(p.PropertyType))
                                 .ToDictionary(p => p.Name);
                // Every other ID column is a foreign key: a Vale table with IDSucursal and
                // IDCliente has both, whether or not the class has matching properties.
                m.Fks = stored.Where(c => c.StartsWith("ID")).ToList();
                m.Refs = props.Where(p => p.CanWrite && IsEntity(p.PropertyType)).ToList();
                m.Collections = props.Where(p => IsCollection(p.PropertyType)).Select(p => MapCollection(tables, t, p)).ToList();
                _maps[t] = m;
                return m;
            }
        }

        // A child with a reference to the parent's class, or a column ID<Parent>, is one-to-many;
        // otherwise the table <Parent><Child> (or <Child><Parent>) joins them.
        static CollectionMap MapCollection(Dictionary<string, List<string>> tables, Type parent, PropertyInfo p)
        {
            // The item type is the collection's first generic argument.
            var item = p.PropertyType.GetGenericArguments()[0];
            var cm = new CollectionMap { Property = p, ItemType = item };
            if (tables.TryGetValue(item.Name, out var itemColumns))
            {
                // A writable property of the parent's type names the key column, so a property
                // Owner gives IDOwner; without such a property the parent's own name is used.
                var back = item.GetProperties().FirstOrDefault(x => x.PropertyType == parent && x.CanWrite);
                var fk = back != null ? "ID" + back.Name : "ID" + parent.Name;
                // The item's own key can't serve as the parent column, and the column must exist
                // in the item's table.
                if (fk != "ID" + item.Name && itemColumns.Contains(fk))
                {
                    cm.FkColumn = fk;
                    return cm;
                }
            }
            // For example, a property Relacionados on class Producto would use table
            // ProductoRelacionados with IDProducto and IDRelacionados.
            if (item == parent) // a list of its own class, without a parent column: join table <Class><Property>
                return new CollectionMap { Property = p, ItemType = item, JoinTable = parent.Name + p.Name, JoinParent = "ID" + parent.Name, JoinChild = "ID" + p.Name };
            // Either name order is accepted: a Rol list of Funcion with no IDRol column in Funcion
            // would use RolFuncion, joined by IDRol and IDFuncion.
            cm.JoinTable = new[] { parent.Name + item.Name, item.Name + parent.Name }.FirstOrDefault(tables.ContainsKey)
                ?? throw new ErrorDeProgramacionException("No se sabe cómo guardar " + parent.Name + "." + p.Name + ".");
            cm.JoinParent = "ID" + parent.Name;
            cm.JoinChild = "ID" + item.Name;
            return cm;
        }

        #region Commands

        static NpgsqlCommand Command(QueryHelper qh, string sql, object[] args)
        {
            var cmd = new NpgsqlCommand(sql, qh.Connection, qh.Transaction);
            // Parameters are named p0, p1, ... in args order, matching the @p0, @p1 placeholders
            // the callers write.
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("p" + i, ToDb(args[i]));
            return cmd;
        }

        /// <summary>
        /// Null becomes DBNull and an enum becomes its integer.
        /// </summary>
        static object ToDb(object v) => v == null ? DBNull.Value : v is Enum ? Convert.ToInt32(v) : v;

        internal static List<Dictionary<string, object>> Rows(QueryHelper qh, string sql, params object[] args)
        {
            var rows = new List<Dictionary<string, object>>();
            using (var cmd = Command(qh, sql, args))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    var row = new Dictionary<string, object>();
                    for (int i = 0; i < r.FieldCount; i++)
                        row[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i);
                    rows.Add(row);
                }
            return rows;
        }

        internal static object Scalar(QueryHelper qh, string sql, params object[] args)
        {
            using (var cmd = Command(qh, sql, args))
                return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Returns the number of rows affected; SaveCore treats zero from an UPDATE as a missing
        /// row.
        /// </summary>
        internal static int Execute(QueryHelper qh, string sql, params object[] args)
        {
            using (var cmd = Command(qh, sql, args))
                return cmd.ExecuteNonQuery();
        }

        internal static DataTable Table(QueryHelper qh, string sql, params object[] args)
        {
            var dt = new DataTable();
            using (var cmd = Command(qh, sql, args))
            using (var r = cmd.ExecuteReader())
                dt.Load(r);
            return dt;
        }

        /// <summary>Runs the action in the helper's transaction, opening one if none is running.</summary>
        internal static void InTransaction(QueryHelper qh, Action action)
        {
            // Inside a running transaction the action simply joins it. Only the call that opened
            // the transaction commits or rolls back, so an exception anywhere undoes the whole
            // unit.
            if (qh.Transaction != null)
            {
                action();
                return;
            }
            qh.Transaction = qh.Connection.BeginTransaction();
            try
            {
                action();
                qh.Transaction.Commit();
            }
            catch
            {
                // The transaction is rolled back and the exception rethrown, so the caller sees
                // the original exception.
                qh.Transaction.Rollback();
                throw;
            }
            finally
            {
                // Cleared in every case, so the next call on this helper opens a fresh
                // transaction.
                qh.Transaction.Dispose();
                qh.Transaction = null;
            }
        }

        #endregion

        #region Reading

        static object ToType(object v, Type t)
        {
            var u = Nullable.GetUnderlyingType(t) ?? t;
            // Null gives the default of a non-nullable value type (0 for an int, false for a
            // bool), and null for any other type.
            if (v == null) return u == t && t.IsValueType ? Activator.CreateInstance(t) : null;
            // Enums are built from the stored number, whatever its integer width.
            if (u.IsEnum) return Enum.ToObject(u, Convert.ToInt64(v));
            // A value of the right type passes through; any other is converted with the invariant
            // culture, e.g. a numeric column read into a double property.
            return u.IsInstanceOfType(v) ? v : Convert.ChangeType(v, u, CultureInfo.InvariantCulture);
        }

        static EntityBase Materialize(QueryHelper qh, EntityMap m, Dictionary<string, object> row)
        {
            long id = Convert.ToInt64(row[m.Key]);
            // The helper keeps one object per class and key. A row read twice refreshes the same
            // object, so references read by different queries point to one instance.
            if (!qh.Entities.TryGetValue((m.Type, id), out var e))
                qh.Entities[(m.Type, id)] = e = (EntityBase)Activator.CreateInstance(m.Type);
            // Recorded for Link while a public GetAll is running; otherwise _read is null.
            _read?.Add(e);
            bool tracking = e.ChangeTracker.ChangeTrackingEnabled;
            // Tracking is off while the row's values are copied, so loading doesn't mark the
            // entity modified; the previous setting is restored afterwards.
            e.ChangeTracker.ChangeTrackingEnabled = false;
            e.ID = id;
            foreach (var s in m.Scalars)
                if (row.TryGetValue(s.Key, out var v)) s.Value.SetValue(e, ToType(v, s.Value.PropertyType));
            foreach (var c in m.Fks)
                if (row.TryGetValue(c, out var v)) e.SetFK(c, v == null ? (long?)null : Convert.ToInt64(v));
            e.ChangeTracker.State = ObjectState.Unchanged;
            e.ChangeTracker.ChangeTrackingEnabled = tracking;
            // The snapshot taken now is what Differs compares against later.
            Stored(m, e);
            return e;
        }

        static List<EntityBase> Query(QueryHelper qh, Type t, string where, object[] args)
        {
            var m = Map(qh, t);
            // Ordering by key gives the same order on every read.
            var sql = "SELECT * FROM " + Q(m.Table) + (where == null ? "" : " WHERE " + where) + " ORDER BY " + Q(m.Key);
            return Rows(qh, sql, args).Select(r => Materialize(qh, m, r)).ToList();
        }

        /// <summary>Reads the member of all owners at once and returns what it read.</summary>
        static List<EntityBase> LoadMember(QueryHelper qh, EntityMap m, List<EntityBase> owners, PropertyInfo p)
        {
            if (IsEntity(p.PropertyType))
            {
                var column = "ID" + p.Name;
                // The distinct non-null keys of all owners are fetched in one query with = ANY
                // over an array: owners pointing at 3, 3 and 7 read two rows.
                var ids = owners.Select(o => o.GetFK(column)).Where(x => x.HasValue).Select(x => x.Value).Distinct().ToArray();
                if (ids.Length == 0) return new List<EntityBase>();
                var targets = Query(qh, p.PropertyType, Q("ID" + p.PropertyType.Name) + " = ANY(@p0)", new object[] { ids });
                var byId = targets.ToDictionary(x => x.ID);
                foreach (var o in owners)
                {
                    var fk = o.GetFK(column);
                    // An owner whose key matches no row read keeps its reference as it was.
                    if (fk.HasValue && byId.TryGetValue(fk.Value, out var target)) p.SetValue(o, target);
                }
                return targets;
            }
            var cm = m.Collections.First(c => c.Property == p);
            // The children of all owners come in one query and are then handed out by parent ID.
            var parents = owners.Select(o => o.ID).Distinct().ToArray();
            var children = new List<(long, EntityBase)>();
            // Child rows in the recycle bin are left out as top-level reads leave them; the values' screens read theirs themselves.
            var alive = cm.ItemType != typeof(ValorCategoria) && Tables(qh)[Map(qh, cm.ItemType).Table].Contains("Borrado") ? " AND NOT \"Borrado\"" : "";
            if (cm.FkColumn != null)
                children = Query(qh, cm.ItemType, Q(cm.FkColumn) + " = ANY(@p0)" + alive, new object[] { parents })
                    .Select(x => (x.GetFK(cm.FkColumn) ?? 0, x)).ToList();
            else
            {
                var im = Map(qh, cm.ItemType);
                // The join row's parent key comes back as __parent beside the child's columns, so
                // a child shared by two parents comes back as two rows.
                var sql = "SELECT j." + Q(cm.JoinParent) + " AS \"__parent\", c.* FROM " + Q(cm.JoinTable) + " j JOIN " + Q(im.Table) +
                          " c ON c." + Q(im.Key) + " = j." + Q(cm.JoinChild) + " WHERE j." + Q(cm.JoinParent) + " = ANY(@p0)" + alive + " ORDER BY c." + Q(im.Key);
                children = Rows(qh, sql, parents).Select(r => (Convert.ToInt64(r["__parent"]), Materialize(qh, im, r))).ToList();
            }
            // ToLookup gives an empty sequence for a parent with no children, so every owner's
            // collection is loaded, possibly empty.
            var byParent = children.ToLookup(x => x.Item1, x => x.Item2);
            foreach (var o in owners)
                ((ITrackableCollection)p.GetValue(o)).Load(byParent[o.ID]);
            // A child shared by several parents through a join table is returned once.
            return children.Select(x => x.Item2).Distinct().ToList();
        }

        class Include : Dictionary<string, Include> { }

        static List<string> IncludePath(LambdaExpression include)
        {
            // The body is walked from the last member back to the parameter: x =>
            // x.TiposMediosPagoEmpresa[0].Empresa gives [TiposMediosPagoEmpresa, Empresa].
            var names = new List<string>();
            var e = include.Body;
            while (!(e is ParameterExpression))
            {
                switch (e)
                {
                    // Conversions, such as the boxing of a value-type member, are stepped over.
                    case UnaryExpression u: e = u.Operand; break;
                    case MemberExpression me: names.Insert(0, me.Member.Name); e = me.Expression; break;
                    // x.List[0].Member and x.List.FirstOrDefault().Member name the items of List
                    case MethodCallExpression mc: e = mc.Object ?? mc.Arguments[0]; break;
                    default: throw new ErrorDeProgramacionException("Include no soportado: " + include);
                }
            }
            return names;
        }

        static void LoadGraph(QueryHelper qh, Type t, List<EntityBase> owners, bool full, Include include)
        {
            if (owners.Count == 0) return;
            var m = Map(qh, t);
            // Only the root level is full; deeper levels load just what the include tree names.
            var members = full ? m.Refs.Concat(m.Collections.Select(c => c.Property)).ToList() : new List<PropertyInfo>();
            foreach (var name in include.Keys)
                if (!members.Any(x => x.Name == name))
                    members.Add(t.GetProperty(name) ?? throw new ErrorDeProgramacionException(t.Name + " no tiene " + name));
            foreach (var p in members)
            {
                var loaded = LoadMember(qh, m, owners, p);
                if (!include.TryGetValue(p.Name, out var sub)) continue;
                // A node with children recurses into the loaded entities' class with the next
                // names in the path.
                if (sub.Count > 0)
                    LoadGraph(qh, IsEntity(p.PropertyType) ? p.PropertyType : p.PropertyType.GetGenericArguments()[0], loaded, false, sub);
                else
                {
                    // An included reference, or each item of an included collection, comes with its own references, as a root does.
                    var rm = Map(qh, IsEntity(p.PropertyType) ? p.PropertyType : p.PropertyType.GetGenericArguments()[0]);
                    foreach (var r in rm.Refs) LoadMember(qh, rm, loaded, r);
                }
            }
        }

        // Fills each reference whose key names an entity the helper has read (setting it links the other side too):
        // those of the entities just read, and those of entities read before that name one of a class just read.
        static void Link(QueryHelper qh, List<EntityBase> read)
        {
            var fresh = new HashSet<EntityBase>(read);
            var types = new HashSet<Type>(read.Select(x => x.GetType()));
            foreach (var e in qh.Entities.Values.ToList())
            {
                var m = Map(qh, e.GetType());
                foreach (var p in m.Refs)
                {
                    if (!fresh.Contains(e) && !types.Contains(p.PropertyType)) continue;
                    // A reference is filled only when its key is a column of the table.
                    var fk = m.Fks.Contains("ID" + p.Name) ? e.GetFK("ID" + p.Name) : null;
                    if (fk == null || p.GetValue(e) != null || !qh.Entities.TryGetValue((p.PropertyType, fk.Value), out var target)) continue;
                    // Tracking is off, so filling a reference from its key doesn't count as a
                    // change.
                    bool tracking = e.ChangeTracker.ChangeTrackingEnabled;
                    e.ChangeTracker.ChangeTrackingEnabled = false;
                    p.SetValue(e, target);
                    e.ChangeTracker.ChangeTrackingEnabled = tracking;
                }
            }
        }

        /// <summary>
        /// Reads the rows of T that match where (SQL with @p0, @p1, ... for args). Full reads also
        /// one level of references and collections; includes name deeper paths.
        /// </summary>
        internal static List<T> GetAll<T>(QueryHelper qh, bool full, bool startTracking, LambdaExpression[] includes, string where = null, params object[] args)
        {
            // Rows marked "Borrado" are in the recycle bin: reads leave them out, but for a read by key or one that names Borrado.
            var m = Map(qh, typeof(T));
            // On a table with Borrado, no where clause gives NOT "Borrado". A caller's where
            // clause is parenthesized after it, so an OR inside can't get past the filter.
            if (Tables(qh)[m.Table].Contains("Borrado") && where != Q(m.Key) + " = @p0" && (where == null || !where.Contains("\"Borrado\"")))
                where = "NOT \"Borrado\"" + (where == null ? "" : " AND (" + where + ")");
            // The outer list is restored in finally, so an enclosing read keeps its own list and a
            // failure leaves none behind.
            var outer = _read;
            _read = new List<EntityBase>();
            try
            {
                return GetAll<T>(qh, full, startTracking, includes, Query(qh, typeof(T), where, args));
            }
            finally { _read = outer; }
        }

        static List<T> GetAll<T>(QueryHelper qh, bool full, bool startTracking, LambdaExpression[] includes, List<EntityBase> roots)
        {
            // Include paths merge into one tree: x.A.B and x.A.C share the A node.
            var tree = new Include();
            foreach (var inc in includes ?? new LambdaExpression[0])
            {
                var node = tree;
                foreach (var name in IncludePath(inc))
                {
                    if (!node.TryGetValue(name, out var next)) node[name] = next = new Include();
                    node = next;
                }
            }
            LoadGraph(qh, typeof(T), roots, full, tree);
            // Linking comes after all the loads, so it sees everything the read brought in.
            Link(qh, _read);
            // Only the roots start tracking; loaded members keep whatever state they have.
            if (startTracking) roots.ForEach(x => x.StartTracking());
            return roots.Cast<T>().ToList();
        }

        #endregion

        #region Writing

        class SaveContext
        {
            /// <summary>
            /// Visited stops cycles and double saves; Inserted lists the entities given keys in
            /// this save.
            /// </summary>
            public readonly List<EntityBase> Visited = new List<EntityBase>(), Inserted = new List<EntityBase>();
            /// <summary>
            /// AfterCommit runs only on success; Joins run at the end of the transaction.
            /// </summary>
            public readonly List<Action> AfterCommit = new List<Action>(), Joins = new List<Action>();
        }

        internal static void Save(QueryHelper qh, EntityBase e)
        {
            var ctx = new SaveContext();
            try
            {
                InTransaction(qh, () =>
                {
                    SaveCore(qh, e, ctx);
                    // Join rows last, when every entity they join has its keys.
                    for (int i = 0; i < ctx.Joins.Count; i++) ctx.Joins[i]();
                });
            }
            catch
            {
                // The rows were rolled back: the new entities are new again.
                ctx.Inserted.ForEach(x => x.ID = 0);
                throw;
            }
            // States, snapshots and collection changes are accepted only after the commit, so a
            // failure leaves them as the caller had them.
            ctx.AfterCommit.ForEach(a => a());
        }

        static void SaveCore(QueryHelper qh, EntityBase e, SaveContext ctx, bool rowOnly = false)
        {
            // The check is by reference, so two distinct objects for the same row are each saved.
            if (ctx.Visited.Any(x => ReferenceEquals(x, e))) return;
            ctx.Visited.Add(e);
            if (e.ChangeTracker.State == ObjectState.Deleted)
            {
                // A deleted entity that was never stored has no row and is only skipped.
                if (e.ID != 0) DeleteCore(qh, e);
                return;
            }
            var m = Map(qh, e.GetType());
            // References are saved before the row, so a new one has its key before this row's
            // columns are read.
            foreach (var p in m.Refs)
            {
                if (!(p.GetValue(e) is EntityBase r)) continue;
                // A stored parent (its collection holds this class through this reference) is saved without its other children.
                if (r.ID != 0 && Tables(qh).ContainsKey(r.GetType().Name)
                    && Map(qh, r.GetType()).Collections.Any(c => c.FkColumn == "ID" + p.Name && c.ItemType.IsInstanceOfType(e)))
                {
                    // Only the row is saved, so saving one detail through its parent doesn't
                    // rewrite the parent's other details.
                    if (Differs(qh, r)) SaveCore(qh, r, ctx, true);
                }
                else if (Changed(qh, r, ctx)) SaveCore(qh, r, ctx);
            }

            // Scalars come first, then foreign keys, in the same order as Values, so parameters
            // line up with columns.
            var columns = m.Scalars.Keys.Concat(m.Fks).ToList();
            var values = m.Scalars.Values.Select(p => p.GetValue(e)).Concat(m.Fks.Select(c => (object)e.GetFK(c))).ToList();
            if (e.ID == 0)
            {
                // A table with only its key inserts DEFAULT VALUES. Otherwise columns [Nombre,
                // IDEmpresa] give VALUES (@p0, @p1), and RETURNING hands back the new key.
                var sql = columns.Count == 0
                    ? "INSERT INTO " + Q(m.Table) + " DEFAULT VALUES RETURNING " + Q(m.Key)
                    : "INSERT INTO " + Q(m.Table) + " (" + string.Join(", ", columns.Select(Q)) + ") VALUES (" +
                      string.Join(", ", columns.Select((c, i) => "@p" + i)) + ") RETURNING " + Q(m.Key);
                e.ID = Convert.ToInt64(Scalar(qh, sql, values.ToArray()));
                ctx.Inserted.Add(e);
                // Registered in the identity map, so later reads and Link find this object.
                qh.Entities[(m.Type, e.ID)] = e;
            }
            else if (columns.Count > 0)
            {
                // The key takes the parameter after the columns: with two columns, WHERE key =
                // @p2.
                var sql = "UPDATE " + Q(m.Table) + " SET " + string.Join(", ", columns.Select((c, i) => Q(c) + " = @p" + i)) +
                          " WHERE " + Q(m.Key) + " = @p" + columns.Count;
                values.Add(e.ID);
                // No row updated means the key names no stored row.
                if (Execute(qh, sql, values.ToArray()) == 0)
                    throw new ErrorDeProgramacionException(m.Table + " " + e.ID + " no existe.");
            }

            foreach (var cm in rowOnly ? new List<CollectionMap>() : m.Collections)
            {
                var items = (ITrackableCollection)cm.Property.GetValue(e);
                if (cm.FkColumn != null)
                {
                    foreach (EntityBase x in items.RemovedItems)
                        if (x.ID != 0) DeleteCore(qh, x);
                    foreach (EntityBase x in items)
                    {
                        // Each item gets this entity's key, now known even for a new parent,
                        // before it is saved; Visited keeps the item from saving the parent again.
                        x.SetFK(cm.FkColumn, e.ID);
                        SaveCore(qh, x, ctx);
                    }
                }
                else
                {
                    // Removed items lose only their join rows; the items themselves stay.
                    foreach (EntityBase x in items.RemovedItems)
                        if (x.ID != 0)
                            Execute(qh, "DELETE FROM " + Q(cm.JoinTable) + " WHERE " + Q(cm.JoinParent) + " = @p0 AND " + Q(cm.JoinChild) + " = @p1", e.ID, x.ID);
                    foreach (EntityBase x in items.AddedItems)
                    {
                        if (x == null) continue; // an empty choice (e.g. an optional category left blank) is no link
                        // Run at the end, so every item has its key, including one saved later in
                        // this walk.
                        ctx.Joins.Add(() =>
                        {
                            // A new item that wasn't saved by then is saved here.
                            if (x.ID == 0) SaveCore(qh, x, ctx);
                            Execute(qh, "INSERT INTO " + Q(cm.JoinTable) + " (" + Q(cm.JoinParent) + ", " + Q(cm.JoinChild) +
                                        ") VALUES (@p0, @p1) ON CONFLICT DO NOTHING", e.ID, x.ID);
                        });
                    }
                    // Items already linked are saved only when they or their collections changed.
                    foreach (EntityBase x in items)
                        if (x != null && x.ID != 0 && Changed(qh, x, ctx)) SaveCore(qh, x, ctx);
                }
                // The collection's changes are accepted only after the commit, so after a failure
                // it still lists the same added and removed items.
                ctx.AfterCommit.Add(items.AcceptChanges);
            }
            ctx.AfterCommit.Add(() =>
            {
                e.ChangeTracker.State = ObjectState.Unchanged;
                Stored(m, e);
            });
        }

        static object[] Values(EntityMap m, EntityBase e)
            => m.Scalars.Values.Select(p => p.GetValue(e)).Concat(m.Fks.Select(c => (object)e.GetFK(c))).ToArray();

        static void Stored(EntityMap m, EntityBase e)
        {
            // Removed first, because a weak table's Add throws on a key it already holds.
            _stored.Remove(e);
            _stored.Add(e, Values(m, e));
        }

        // New, modified (tracked, or columns unlike those read), or with items taken from its collections, joined to it, or (other than those being saved) new or changed in them.
        static bool Changed(QueryHelper qh, EntityBase e, SaveContext ctx)
            => Differs(qh, e)
               || Tables(qh).ContainsKey(e.GetType().Name) && Map(qh, e.GetType()).Collections.Any(cm => cm.Property.GetValue(e) is ITrackableCollection c
                      && (c.RemovedItems.Any() || cm.JoinTable != null && c.AddedItems.Any()
                          || c.OfType<EntityBase>().Any(x => !ctx.Visited.Contains(x) && (x.ChangeTracker.State == ObjectState.Deleted || Differs(qh, x)))));

        /// <summary>
        /// An entity with no snapshot that is Unchanged counts as unchanged. Values compare with
        /// Equals, so a boxed int 5 equals another int 5 but not a long 5.
        /// </summary>
        static bool Differs(QueryHelper qh, EntityBase e)
            => e.ID == 0 || e.ChangeTracker.State == ObjectState.Modified
               || _stored.TryGetValue(e, out var read) && !read.SequenceEqual(Values(Map(qh, e.GetType()), e));

        internal static void Delete(QueryHelper qh, EntityBase e, bool fisico = false)
        {
            // An entity that was never stored has nothing to delete.
            if (e.ID == 0) return;
            InTransaction(qh, () => DeleteCore(qh, e, fisico));
            // Dropped from the identity map only after the delete succeeds.
            qh.Entities.Remove((e.GetType(), e.ID));
        }

        // Owned details and join rows go with their parent (ON DELETE CASCADE in the schema); a
        // row that other rows still reference is refused. A table with "Borrado" keeps the row, marked, in the recycle bin.
        static void DeleteCore(QueryHelper qh, EntityBase e, bool fisico = false)
        {
            var m = Map(qh, e.GetType());
            // Unless fisico is set, a table with Borrado gets the mark instead of a DELETE, and
            // GetAll then leaves the row out.
            if (!fisico && Tables(qh)[m.Table].Contains("Borrado"))
            {
                Execute(qh, "UPDATE " + Q(m.Table) + " SET \"Borrado\" = true WHERE " + Q(m.Key) + " = @p0", e.ID);
                return;
            }
            try
            {
                Execute(qh, "DELETE FROM " + Q(m.Table) + " WHERE " + Q(m.Key) + " = @p0", e.ID);
            }
            catch (PostgresException ex) when (ex.SqlState == PostgresErrorCodes.ForeignKeyViolation)
            {
                throw new BusinessException(string.Format(Messages.Delete_EnUso, e), ExceptionType.BusinessRulesViolatedException, ex);
            }
        }

        #endregion
    }
}
