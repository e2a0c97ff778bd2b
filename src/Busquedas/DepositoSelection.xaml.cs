/*
 * Selection window for Deposito records that searches by name, code and branch. The constructor
 * refuses any facade other than ServerFacade and loads every Sucursal into SucursalLookup before
 * building the XAML component. GetFilteredItems sends the three filter properties to the server
 * search. CreateDataFromEntity flattens one deposit into a grid row.
 */
using IPoint.Commons;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BeldeVik.Busquedas
{
    /// <summary>
    /// Interaction logic for DepositoSelection.xaml
    /// </summary>
    public partial class DepositoSelection : SingletonEntitySelectionWindow<Deposito, DepositoSelection>
    {
        /// <summary>
        /// Sucursal, Nombre and Codigo are the search criteria that GetFilteredItems passes
        /// unchanged to SearchDepositosByFields.
        /// </summary>
        public Sucursal Sucursal { get; set; }
        public string Nombre { get; set; }
        public string Codigo { get; set; }

        /// <summary>
        /// Filled once in the constructor, before InitializeComponent, so the list already exists
        /// when the component is built.
        /// </summary>
        public List<Sucursal> SucursalLookup { get; set; }

        protected DepositoSelection(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            
            // This check lets GetFilteredItems cast Facade to ServerFacade without testing it
            // again.
            if (!(Facade is IPoint.Server.BL.ServerFacade)) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            SucursalLookup = Facade.GetAllObject<Sucursal>();

            this.InitializeComponent();
        }

        public DepositoSelection()
            : this(null, SelectionType.Selection)
        {

        }

        public override EntitySelectionData CreateDataFromEntity(IPoint.Commons.Interfaces.ISTEntity entity)
        {
            // The entity must be a Deposito with its Sucursal loaded; the row keeps only the
            // branch name, not a reference.
            Deposito deposito = entity as Deposito;

            return new DepositoSelectionData()
            {
                Codigo = deposito.Codigo,
                Nombre = deposito.Nombre,
                Sucursal = deposito.Sucursal.Nombre,
                EsLogico = deposito.EsLogico,
                HabilitadoOMS = deposito.HabilitadoOMS,
                EnvioWeb = deposito.EnvioWeb

            };
        }

        public override List<EntitySelectionData> GetFilteredItems(WaitCursorHelper wait)
        {
            // Only the branch ID goes to the server. Cast throws if any returned item is not an
            // EntitySelectionData.
            return (Facade as ServerFacade).SearchDepositosByFields(Nombre,Codigo, IDsHelper.GetEntityID<Sucursal>(Sucursal)).Cast<EntitySelectionData>().ToList();
        }

    }
}
