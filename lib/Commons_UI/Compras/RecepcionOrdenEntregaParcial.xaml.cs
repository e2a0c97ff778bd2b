using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Commons.UI.Compras
{
    /// <summary>Receives a partial delivery of a supplier's order: the delivered quantities enter the chosen location.</summary>
    public partial class RecepcionOrdenEntregaParcial : EntityEditForm<OrdenEntregaParcial>
    {
        public List<DepositoUbicacion> Ubicaciones { get; }
        public List<TipoMovimientoStock> TiposMovimiento { get; }
        public TipoMovimientoStock TipoMovimientoStock { get; set; }

        public RecepcionOrdenEntregaParcial(IIPointApp app) : base(app)
        {
            Ubicaciones = Facade.GetAllEmptyObject<DepositoUbicacion>(_QueryHelper).OrderBy(x => x.CodigoBarras).ToList();
            TiposMovimiento = Facade.GetAllEmptyObject<TipoMovimientoStock>(_QueryHelper).Where(x => x.Signo == Signo.Positivo).ToList();
            InitializeComponent();
        }

        public override FrameworkElement ContentTitleElement => ContentTitle;
        protected override Button DeleteButton => null;
        protected override List<FrameworkElement> ControlsToFocus => new List<FrameworkElement> { CmbUbicacion };

        protected override OrdenEntregaParcial RetrieveSelectedEntity(long id)
        {
            var o = Facade.GetObjectByID<OrdenEntregaParcial>(id, _QueryHelper);
            // The combo shows the loaded list: point the delivery at its item.
            if (o?.DepositoUbicacionIngreso != null) o.DepositoUbicacionIngreso = Ubicaciones.FirstOrDefault(x => x.ID == o.DepositoUbicacionIngreso.ID);
            if (o != null) IsReadOnly = o.Recibida;
            return o;
        }

        protected override void SaveEntity(WaitCursorHelper wait) => Facade.RecibirOrdenEntregaParcial(Actual, TipoMovimientoStock.GetEntityID(), _QueryHelper);
    }
}
