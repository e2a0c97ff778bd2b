/*
 * Lists in one grid the entity types from _colProps that the server deletes logically. When a type
 * row gets focus, a second grid is filled with that type's logically deleted objects, with columns
 * taken from the type's configured property paths. Toolbar items recover the focused object,
 * delete it for good after confirmation, or reload the list. After a recover or delete, the focus
 * handler is called directly so the object grid is rebuilt. The constructor requires the facade to
 * be a ServerFacade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using IPoint.Commons.Exceptions;
using IPoint.Commons.Interfaces;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Server.BL;
using System.ComponentModel;
using System.Linq.Expressions;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using System.Reflection;
using IPoint.Entities;

namespace BeldeVik.Misc
{
	public partial class PapeleraDeReciclaje : CasoUso, INotifyPropertyChanged
	{
		/// <summary>
		/// Shared column lists reused by several entries below.
		/// </summary>
		static string[] codnom = new string[] { "Codigo", "Nombre" };
		static string[] nomdesc = new string[] { "Nombre", "Descripcion" };

		// Las clases que pueden ser expuestas en la papelera de Reciclaje
		static List<ColProp> _colProps = new List<ColProp>()
										{
										 new ColProp(typeof(Moneda), new []{"Codigo", "Simbolo", "Nombre"}),
										 new ColProp(typeof(Zona), codnom),
										 new ColProp(typeof(Banco), codnom),
										 new ColProp(typeof(CuentaContable), codnom),
										 new ColProp(typeof(CategoriaProducto), new []{"Codigo", "Nombre", "CategoriaPadre.Nombre"}),
										 new ColProp(typeof(TipoMovimientoCaja), codnom),
										 new ColProp(typeof(TipoMovimientoStock), codnom),
										 new ColProp(typeof(TipoProducto), codnom),
										 new ColProp(typeof(Calidad), new []{ "Nombre"}),
										 new ColProp(typeof(Empleado), new []{"Nombre", "Apellido", "DocumentoIdentidad", "NumeroRegistroImpositivo"}),
										 new ColProp(typeof(Sucursal), codnom), 
										 new ColProp(typeof(Producto), new []{"CodigoInterno", "Nombre", "Descripcion", "CodigoOrigen"}),
										 new ColProp(typeof(ClienteFinalRetail), new []{"Nombre", "Apellido", "DocumentoIdentidad", "NumeroRegistroImpositivo"}),
										 new ColProp(typeof(ClienteMayorista), new []{"Nombre", "NumeroRegistroImpositivo"}),
										 new ColProp(typeof(CategoriaClienteRetail), new []{"Nombre", "Descripcion", "Descuento"}),
										 new ColProp(typeof(ValorCategoria), new []{"Categoria.Nombre", "Valor"}),
										 new ColProp(typeof(MotivoReimpresionDocumento), new []{"Motivo", "Descripcion"}),
										 new ColProp(typeof(Proveedor), new []{"Codigo", "Nombre", "NumRegImpositivo" }),
										 new ColProp(typeof(Talle), new []{"Valor1", "Valor2", "Valor3", "Orden"}),
										 new ColProp(typeof(Usuario), new []{"NombreUsuario"}),
										 new ColProp(typeof(Area), codnom),
										 new ColProp(typeof(TipoDocumento), codnom),
										 new ColProp(typeof(Impuesto), codnom),
										 new ColProp(typeof(Deposito), codnom),
										 new ColProp(typeof(TipoEmpleado), nomdesc),
										 new ColProp(typeof(SKU), new []{"Descripcion"}),
										 new ColProp(typeof(TipoMedioPago), codnom),
										 new ColProp(typeof(SKUEmpresa), new []{"SKU", "Empresa"}),
										 new ColProp(typeof(PlanPagos), new []{"Cuotas", "Interes"}),
										 new ColProp(typeof(TipoFalla), nomdesc),
										 new ColProp(typeof(Empresa), codnom),
										 new ColProp(typeof(TipoAsuntoCliente), nomdesc),
										 new ColProp(typeof(VendedorMayorista), new string[]{"Empleado.Nombre", "Empleado.NumeroEmpleado"}),
										 new ColProp(typeof(FallaMercaderia), new string[]{"Falla", "TipoFalla.Nombre"}),
										 new ColProp(typeof(LugarExhibicion), new string[]{"Nombre", "Descripcion"}),
										};

		/// <summary>
		/// One row of the entity-type grid; ToString returns the display name, so the row shows
		/// that text.
		/// </summary>
		public class EntityItem
		{
			public Type Type { get; set; }
			public string DisplayName { get; set; }

			public override string ToString()
			{
				return DisplayName;
			}
		}


		private List<EntityItem> _entities;
		public List<EntityItem> Entities
		{
			get { return _entities; }
			// Raising the change lets the bound entity grid pick up the new list, since
			// LoadEntityList replaces it as a whole.
			set { _entities = value; RaisePropertyChanged(this, x => x.Entities); }
		}


		public PapeleraDeReciclaje(IIPointApp app)
			: base(app)
		{

			if (!(Facade is ServerFacade)) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
			// The flag makes the focus handler return early, so a focus change raised during
			// InitializeComponent loads no objects.
			loading = true;
			InitializeComponent();
			loading = false;
			// _colProps is static, so this in-place sort by type name reorders the shared list on
			// every construction. The sort sets the order of the entity rows.
			_colProps.Sort((x, y) => x.Type.Name.CompareTo(y.Type.Name));
			LoadEntityList();
		}

		bool loading = false;
		private void EntitiesView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
		{
			try
			{
				if (loading) return;
				// A negative handle is not a data row, so nothing is loaded for it.
				if (EntitiesView.FocusedRowHandle >=0)
				{
					EntityItem selectedEntity = (EntityItem)GridEntities.GetRow(EntitiesView.FocusedRowHandle);
					LoadEntityDeletedObjects(selectedEntity);
				}
			}
			catch(Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void Recover_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				ISTEntity selectedObj = (ISTEntity)GridObjects.GetFocusedRow();
				if (selectedObj == null) return;

				// A public method named Recover plus the type name, e.g. RecoverProducto for a
				// Producto, is looked up on the facade's runtime type and called with the object's
				// ID. When no such method exists, the generic RecoverDeletedEntity receives the
				// whole object instead.
				string methodName = "Recover" + selectedObj.GetType().Name;
				MethodInfo method = Facade.GetType().GetMethod(methodName);
				if (method == null)
				{
					((ServerFacade)Facade).RecoverDeletedEntity(selectedObj);
				}
				else
					method.Invoke(Facade, new object[] { selectedObj.ID });
				// Calling the focus handler with null arguments reloads the currently focused
				// entity type, so the recovered object drops out of the list.
				EntitiesView_FocusedRowHandleChanged(sender, null);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void Remove_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = WaitCursor())
				{
					ISTEntity selectedObj = (ISTEntity)GridObjects.GetFocusedRow();
					if (selectedObj == null) return;
					// The permanent delete runs only if the user confirms; the wait cursor is
					// passed along to the confirmation.
					if (MessageHandler.ShowConfirmDeleteMessage(ContainerWindow, selectedObj, wait))
					{
						((ServerFacade)Facade).RealDeleteEntity(selectedObj);
						EntitiesView_FocusedRowHandleChanged(sender, null);
					}

				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void Refresh_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				EntityItem selItem = (EntityItem)GridEntities.GetFocusedRow();
				LoadEntityDeletedObjects(selItem);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		void LoadEntityList()
		{
			// Each type in _colProps whose table deletes logically becomes one row, in the sorted order; a type with no matching
			// Recover method still appears and is reported on the console.
			Entities = new List<EntityItem>(50);
			foreach (var colProp in _colProps.Where(x => ServerFacade.BorraLogico(x.Type.Name)))
			{
				Entities.Add(new EntityItem { Type = colProp.Type, DisplayName = ResourceHelper.GetEntytyDisplayName(colProp.Type.Name) });
				if (Facade.GetType().GetMethod("Recover" + colProp.Type.Name)==null) 
					Console.WriteLine("Falta método ServerFacade.Recover" + colProp.Type.Name);
					
			}
		}

		void LoadEntityDeletedObjects(EntityItem item)
		{
			// The source is cleared before the columns are rebuilt, so old rows are not bound
			// against the new type's columns.
			GridObjects.ItemsSource = null;
			GridObjects.Columns.Clear();

			foreach (var col in GetColumnsPropeties(item.Type))
			{
				var gridCol = new GridColumn();
				// Field names can be dotted paths such as CategoriaPadre.Nombre, which the grid
				// resolves through the related object; headers come from the type's resources.
				gridCol.FieldName = col;
				gridCol.Header = ResourceHelper.GetPropertyDisplayName(item.Type.Name,col);
				GridObjects.Columns.Add(gridCol);
			}

			// The method is found by name and closed over the selected type, e.g.
			// GetAllLogicDeletedObjects<Zona>(), so a single call works for every entity type; its
			// result becomes the grid source.
			var mi = Facade.GetType().GetMethod("GetAllLogicDeletedObjects");
			var smi = mi.MakeGenericMethod(item.Type);
			var lista = smi.Invoke(Facade, null);

			GridObjects.ItemsSource = lista;
		}

		string[] GetColumnsPropeties(Type type)
		{
			// Returns the first matching column list, or null when the type has no entry.
			return _colProps.Where(p => p.Type == type).Select(p => p.Campos).FirstOrDefault();
		}

		/// <summary>
		/// Pairs an entity type with the property paths shown as columns for its deleted objects.
		/// </summary>
		class ColProp
		{
			public Type Type { get; set; }
			public string[] Campos { get; set; }
			public ColProp(Type t, string[] c) { Type = t; Campos = c; }
		}

		public override FrameworkElement ContentTitleElement => ContentTitle;
	}
}
