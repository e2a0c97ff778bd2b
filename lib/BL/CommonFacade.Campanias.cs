using System;
using System.Collections.Generic;
using System.Linq;
using IPoint.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;
using IPoint.Entities.PresentationModelDefinitions.Sailbot;
using Sailbot;

namespace IPoint.Common.BL
{
    public partial class CommonFacade
    {
        /// <summary>The WhatsApp templates registered for campaigns, by name.</summary>
        public List<HsmTemplate> GetHsmTemplates(QueryHelper qh = null) =>
            Run(qh, q => Store.Rows(q, "SELECT \"Nombre\", \"Texto\" FROM \"HsmTemplate\" ORDER BY \"Nombre\""))
                .Select(r => new HsmTemplate { Nombre = (string)r["Nombre"], Texto = r["Texto"] as string }).ToList();

        /// <summary>Splits the chosen customers into those with a mobile number (who get the campaign) and the count of the others.</summary>
        public Tuple<List<ClienteRetail>, int> PrepararCampaniaWpp(List<long> idsClientes, QueryHelper qh = null)
        {
            var clientes = Filter<ClienteRetail>(qh, false, "\"IDClienteRetail\" = ANY(@p0)", idsClientes.Distinct().ToArray());
            var conCelular = clientes.Where(x => !string.IsNullOrWhiteSpace(x.Celular)).ToList();
            return Tuple.Create(conCelular, clientes.Count - conCelular.Count);
        }

        /// <summary>Sends the template to each customer's mobile through the messaging service and records the campaign; returns how many were sent.</summary>
        public int EnviarCampaniaWpp(string nombreCampania, HsmTemplate template, List<ClienteRetail> clientes, QueryHelper qh = null)
        {
            var client = new SailbotClient();
            var destinos = clientes.Where(x => !string.IsNullOrWhiteSpace(x.Celular)).ToList();
            foreach (var c in destinos) client.SendTemplate(nombreCampania, template.Nombre, c.Celular.Trim());
            Run(qh, q => Store.Execute(q, "INSERT INTO \"CampaniaWpp\" (\"Nombre\", \"Plantilla\", \"CantidadEnviados\", \"IDUsuario\") VALUES (@p0, @p1, @p2, @p3)",
                nombreCampania, template.Nombre, destinos.Count, IDUsuarioActual));
            return destinos.Count;
        }
    }
}
