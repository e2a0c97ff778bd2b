using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Stock
{
    /// <summary>Edits a remito of one document type: the goods sent from one deposit to another, or their receipt.</summary>
    public partial class RemitoEdit : EntityEditForm<Remito>
    {
        readonly long _idTipoDocumento;

        /// <summary>What the remito was opened for; Recibir puts its lines into the destination when saved.</summary>
        public AccionRemito Accion { get; set; } = AccionRemito.Editar;
        public List<Deposito> DepositosOrigen { get; }
        public List<Deposito> Depositos { get; }
        /// <summary>Lines are only entered before the remito is sent.</summary>
        public bool LineasEditables => !IsReadOnly && Actual != null && Actual.IsNewEntity();

        /// <param name="soloSucursal">Limits the origin to the deposits of the signed-in branch.</param>
        public RemitoEdit(IIPointApp app, long idTipoDocumento, bool soloSucursal) : base(app)
        {
            _idTipoDocumento = idTipoDocumento;
            Depositos = Facade.GetAllObject<Deposito>(_QueryHelper).Where(x => x.Habilitado).OrderBy(x => x.Nombre).ToList();
            long? suc = App.SessionManager?.Sucursal?.ID;
            DepositosOrigen = soloSucursal ? Depositos.Where(x => x.IDSucursal == suc).ToList() : Depositos;
            InitializeComponent();
        }

        public override FrameworkElement ContentTitleElement => ContentTitle;
        protected override Button DeleteButton => null;
        protected override List<FrameworkElement> ControlsToFocus => new List<FrameworkElement> { CmbDepositoOrigen };

        protected override Remito RetrieveSelectedEntity(long id) => Facade.GetObjectByID<Remito>(id, _QueryHelper);

        protected override Remito NewItem(WaitCursorHelper wait) =>
            new Remito { Fecha = Facade.GetFechaActual(), EstadoRemito = EstadoRemito.Enviado, IDTipoDocumento = _idTipoDocumento };

        protected override void OnActualSetted(WaitCursorHelper wait)
        {
            base.OnActualSetted(wait);
            RaisePropertyChanged(nameof(LineasEditables));
        }

        protected override void SaveEntity(WaitCursorHelper wait) => Facade.SaveRemito(Actual, Accion, _QueryHelper);
    }
}
