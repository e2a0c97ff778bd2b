/*
 * Maintenance screen for LugarExhibicion records on MtoBasico. It loads all records through
 * ServerFacade.GetAllObject without the query helper the other screens pass, and saves one record
 * with SaveLugarExhibicion. It needs no lookups before InitializeComponent.
 */
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System.Collections.Generic;

namespace BeldeVik.Mantenimientos
{
	public partial class MtoLugaresExhibicion : MtoBasico<LugarExhibicion>
	{
		public ServerFacade ServerFacade => (ServerFacade)Facade;

		public MtoLugaresExhibicion(IIPointApp app)
			: base(app)
		{ }

		protected override List<LugarExhibicion> NewItemList() => ServerFacade.GetAllObject<LugarExhibicion>();

		protected override void SaveEntity(LugarExhibicion e, WaitCursorHelper wait) => ServerFacade.SaveLugarExhibicion(e);

		protected override InitParams Initialize()
		{
			InitializeComponent();
			return new InitParams { ControlBasico = MtoControl };
		}
	}
}
