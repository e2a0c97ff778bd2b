using System;
using System.Collections.Generic;
using IPoint.Commons.Utils;
using IPoint.Entities;
using Npgsql;

namespace IPoint.Common.BL.Utils
{
    /// <summary>
    /// What a screen's queries share: one open connection, the running transaction, and the
    /// entities already read (a row read twice gives the same object, refreshed).
    /// </summary>
    public partial class QueryHelper : IDisposable
    {
        NpgsqlConnection _connection;

        internal NpgsqlTransaction Transaction { get; set; }
        internal Dictionary<(Type, long), EntityBase> Entities { get; } = new Dictionary<(Type, long), EntityBase>();

        internal NpgsqlConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    var c = new NpgsqlConnection(CommonFacade.NpgsqlConnectionString(PropertiesManager.GetConnectionString()));
                    c.Open();
                    _connection = c;
                }
                return _connection;
            }
        }

        /// <summary>Set once Dispose has begun: screens stop loading through the helper.</summary>
        public bool isClosing { get; private set; }

        public void Dispose()
        {
            isClosing = true;
            Transaction?.Dispose();
            Transaction = null;
            _connection?.Dispose();
            _connection = null;
            Entities.Clear();
        }
    }
}
