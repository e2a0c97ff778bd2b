/*
 * Maintenance screen for saved SQL queries (ConsultaSQL). It loads the query list with parameters
 * and authorized roles, shows the selected query's text in a rich-text editor, its parameters in a
 * detail grid backed by ListDetail, and its roles in a multi-select combo. XAML controls are
 * captured one by one in Controls_Loaded, and the parameter toolbar is built once the grid, bar
 * manager and bar container have all loaded. Parameters are found by scanning the query for @name
 * and {name} tokens and synced into ListDetail; saving or testing merges ListDetail and the combo
 * selection back into the entity. _IsSettingQuery keeps editor writes made by code from marking
 * the record as modified.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using IPoint.Commons.Properties;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using System.Windows;
using System.Windows.Data;
using System.Text.RegularExpressions;

namespace BeldeVik.Mantenimientos
{		
	public partial class MtoConsultaSQL : MtoBasico<ConsultaSQL>
	{
		/// <summary>
		/// Casts the base Facade, so it throws InvalidCastException if Facade holds any other type.
		/// </summary>
		public ServerFacade ServerFacade { get { return (ServerFacade)Facade; } }

		/// <summary>
		/// Set only in Controls_Loaded, so it stays null until the combo has loaded; ActualChanged
		/// and NewItem check for that.
		/// </summary>
		private ComboBoxEdit cmbRoles { get; set; }

		/// <summary>
		/// Working list of the current query's parameters bound to DetailGrid; RowSelected fills it
		/// from Actual.Parametros, and SaveEntity and BtnTest_Click merge it back with Except.
		/// </summary>
		public ObservableCollection<ConsultaSQLParam> ListDetail { get; set; }
		/// <summary>
		/// Tag of the last item picked in the constants list; LstConstantes_MouseDoubleClick pastes
		/// it into the query as "[value]".
		/// </summary>
		public string SelectedConstant { get; set; }
		/// <summary>
		/// True while code writes Actual.Query into TxtQuery, so TxtQuery_TextChanged does not call
		/// SetModified for that write.
		/// </summary>
		bool _IsSettingQuery;

		#region Constructor y eventos

		public MtoConsultaSQL(IIPointApp app) :base(app)
		{	
			ListDetail = new ObservableCollection<ConsultaSQLParam>();
		}
		
		/// <summary>
		/// After the base switches Actual, the combo selection is replaced with the current query's
		/// authorized roles (left empty when there is none), then parameter orders are renumbered.
		/// </summary>
		public override void ActualChanged()
		{
			base.ActualChanged();
			
			if (cmbRoles != null)
			{
				cmbRoles.SelectedItems.Clear();
				if (Actual != null)
				{
					foreach (Rol act in Actual.RolesAutorizados)
						cmbRoles.SelectedItems.Add(act);
				}
			}

			FixOrdenParametros();
		}

		/// <summary>
		/// Renumbers Actual.Parametros by ascending Orden into 1..n; OrderBy is stable, so orders
		/// 2, 5, 5 become 1, 2, 3 with the tied pair kept in collection order. Only values that
		/// differ are written.
		/// </summary>
		private void FixOrdenParametros()
		{
			if (Actual != null && Actual.Parametros.Any())
			{
				List<ConsultaSQLParam> actualParametros = Actual.Parametros.OrderBy(x => x.Orden).ToList();

				for (int i = 0; i < actualParametros.Count; i++)
					if (actualParametros[i].Orden != i + 1)
						actualParametros[i].Orden = i + 1;
			}
		}
        #endregion

        #region Métodos
        /// <summary>
        /// Parameters and roles are loaded eagerly with each query, so the loop below and later
        /// edits can use them directly.
        /// </summary>
        protected override List<ConsultaSQL> NewItemList()
		{
			List<ConsultaSQL> retorno = ServerFacade.GetAllObject<ConsultaSQL>(_QueryHelper, true, x => x.Parametros, x => x.RolesAutorizados);
			
			//  ME ASEGURO QUE EN LA LISTA DE PARAMETROS EN EL CASO DE SER TIPO_PARAMETRO_CONSULTASQL.ID_POPUP 
			// TRAIGA EL VALOR DE ValorDefectoToShow
			foreach (ConsultaSQL item in retorno)
            {
				foreach (ConsultaSQLParam param in item.Parametros)
				{
					if(param.Tipo == TipoParametroConsultaSQL.ID_POPUP)
                    {
						if (!StringUtils.IsNullOrWhiteSpace(param.ValorDefecto))
						{
							// An entity default has the form "ID=<id>;SHOW=<text>", as written by
							// BtnEntidad_DefaultButtonClick; only the SHOW part is kept for
							// display. A value without ';' makes campos[1] throw
							// IndexOutOfRangeException.
							string[] campos = param.ValorDefecto.Split(';');
							string id = campos[0].Replace("ID=", "");
							string show = campos[1].Replace("SHOW=", "");
							param.ValorDefectoToShow = show;
						}
					}
				}
            }

			return retorno;
		}

		/// <summary>
		/// Order of steps: query text taken from the editor, roles synced to the combo selection,
		/// parameters synced to ListDetail, then one save call. ToList runs before each ForEach so
		/// the collection being changed is not the one being enumerated. Dropped parameters go
		/// through RemoveWithDelete; new ones are only added.
		/// </summary>
		protected override void SaveEntity(ConsultaSQL item, WaitCursorHelper wait)
		{
			// Grabo la query
			item.Query = GetText();

			// roles
			item.RolesAutorizados.Except(cmbRoles.SelectedItems).ToList().ForEach(x => item.RolesAutorizados.Remove((Rol)x));
			cmbRoles.SelectedItems.Except(item.RolesAutorizados).ToList().ForEach(x => item.RolesAutorizados.Add((Rol)x));

			//Parámetros
			item.Parametros.Except(ListDetail).ToList().ForEach(x => item.Parametros.RemoveWithDelete(x));//quitamos los q ya no están
			ListDetail.Except(item.Parametros).ToList().ForEach(x => item.Parametros.Add(x));// agregamos los q no estén en la de la BD

			ServerFacade.SaveConsultaSQL(item);
		}

		/// <summary>
		/// Loads the XAML, binds the group lookup to ConsultaSQL.GRUPOS and the role lookup to
		/// every role from the server, and enables remove and copy on the base control.
		/// </summary>
		protected override InitParams Initialize()
		{
			InitializeComponent();
			(Resources["GruposLookup"] as CollectionViewSource).Source = ConsultaSQL.GRUPOS;
			
			(Resources["AllRolesLookup"] as CollectionViewSource).Source = ServerFacade.GetAllEmptyObject<Rol>(_QueryHelper, true);
			
			return new InitParams { ControlBasico = MtoControl, CanRemove = true, CanCreateCopy = true };
		}
		
		/// <summary>
		/// Returns No when nothing is modified or nothing is current. Otherwise it asks
		/// Yes/No/Cancel and maps the answer one to one, with No for any other result.
		/// </summary>
		protected override PromptSaveResult PromptSave(WaitCursorHelper wait)
		{
			if (!IsModified)
				return PromptSaveResult.No;

			if (Actual == null)
				return PromptSaveResult.No;

			// A null stored query is turned into "" so the Replace below does not throw.
			if (Actual.Query == null)
				Actual.Query = "";

			string actualQueryStr = Actual.Query.Replace(Environment.NewLine, "");
			string currentQueryStr = GetText().Replace(Environment.NewLine, "");
			
			if (IsModified == false && actualQueryStr.Equals(currentQueryStr))
				return PromptSaveResult.NoChanges;

			MessageConfirmationResult confirmation = MessageHandler.ShowConfirmationMessageCancel(ContainerWindow, Messages.Confimation_SaveBeforeExit, wait, null, null, null);
			
			switch (confirmation)
			{
				case MessageConfirmationResult.Yes:
					return PromptSaveResult.Yes;
				case MessageConfirmationResult.No:
					return PromptSaveResult.No;
				case MessageConfirmationResult.Cancel:
					return PromptSaveResult.Cancel;
			}

			return PromptSaveResult.No;
		}

		/// <summary>
		/// Lets cancel go ahead without asking when nothing is current, nothing is modified, or the
		/// editor text matches the stored query. GetText already trims, so the stored query is
		/// trimmed before comparing. A null query counts as unchanged only while the editor is
		/// blank.
		/// </summary>
		protected override bool ConfirmCancel(WaitCursorHelper wait)
		{
			if (Actual == null)
				return true;

			if (!IsModified)
				return true;

			if ((Actual.Query != null && Actual.Query.Trim().Equals(GetText())) 
				|| (Actual.Query == null && StringUtils.IsNullOrWhiteSpace(GetText())))
				return true;

			return MessageHandler.ShowConfirmationMessage(
				ContainerWindow,
				Messages.Confimation_ExitWithoutSave, wait);
		}

		/// <summary>
		/// Clears the editor and the role selection, then returns a query with one editable view
		/// named "Default". ListDetail is cleared separately in BarNewItemClicked.
		/// </summary>
		public override object NewItem()
		{
			if (TxtQuery != null) TxtQuery.Document.Blocks.Clear();

			ConsultaSQL newConsultaSQL = new ConsultaSQL();
			newConsultaSQL.Views.Add(new ConsultaSQLView() { Nombre = "Default", TipoView = TipoViewConsultaSQL.EDITABLE });
			
			if (cmbRoles != null)
				cmbRoles.SelectedItems.Clear();

			return newConsultaSQL;
		}

		/// <summary>
		/// Copies the scalar fields and parameters of Actual into a new query, forces EsReadonly to
		/// false so the copy can be edited, and prefixes the name with the copy label. Each
		/// parameter is a new instance pointing at the copy; roles and views are not copied. Actual
		/// must not be null.
		/// </summary>
		public override object NewItemCopy()
		{
			ConsultaSQL retorno = new ConsultaSQL();

			retorno.TipoConexionServidor = Actual.TipoConexionServidor;
			retorno.EsPrincipal = Actual.EsPrincipal;
			retorno.Nombre = IPoint.Commons.UI.Properties.Labels.CreateCopy_ItemName + " " + Actual.Nombre;
			retorno.EsReadonly = false;
			retorno.Descripcion = Actual.Descripcion;
			retorno.Grupo = Actual.Grupo;
			retorno.Query = Actual.Query;
			retorno.SubGrupo = Actual.SubGrupo;
			
			Actual.Parametros.ToList().ForEach(p => retorno.Parametros.Add(new ConsultaSQLParam
			{
				Nombre = p.Nombre,
				tTipo = p.tTipo,
				Entidad = p.Entidad,
				IsNulleable = p.IsNulleable,
				Orden = p.Orden,
				ValorDefecto = p.ValorDefecto,
				ConsultaSQL = retorno
			}));

			return retorno;
		}

		/// <summary>
		/// The control tagged "ChkEsReadonly" is always disabled. For a read-only query every
		/// control except the roles combo and the parameter grid is disabled; in other cases the
		/// base decides.
		/// </summary>
		public override void EnableControl(Control c, bool b)
		{
			if (StringUtils.ToStringOrEmpty(c.Tag) == "ChkEsReadonly")
			{
				c.IsEnabled = false; 
			}
			else if (Actual != null && Actual.EsReadonly && c != cmbRoles && c != DetailGrid)
			{
				c.IsEnabled = false;
			}
			else base.EnableControl(c, b);

		}

		protected override void DeleteEntity(ConsultaSQL item, WaitCursorHelper wait)
		{
			Facade.DeleteConsultaSQL(item);
		}

		#endregion
		
		#region Componentes UI

		/// <summary>
		/// Set in Controls_Loaded, matched by the control's Tag.
		/// </summary>
		GridControl DetailGrid;
		BarManager DetailBarManager;
		BarContainerControl ListBarDetail;
		RichTextBox TxtQuery;
		
		/// <summary>
		/// Loaded handler shared by several controls, which picks the field by the sender's Tag. A
		/// null Tag throws NullReferenceException, which the catch passes to ExceptionHandler.
		/// </summary>
		void Controls_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				string tag = "";
				if (sender is FrameworkElement)
					tag = (sender as FrameworkElement).Tag.ToString();
				else if (sender is GridColumn)
					tag = (sender as GridColumn).Tag.ToString();
				else
					throw new ErrorDeProgramacionException("Tipo indefinido");

				switch (tag)
				{
					case "DetailGrid":
						DetailGrid = (sender as GridControl);
						DetailGrid.ItemsSource = ListDetail;
						// The default-value column picks a cell template by parameter kind, with
						// one DataTemplate for each value type.
						DetailGrid.Columns["ValorDefectoObj"].CellTemplateSelector =
							new MtoConsultaSQLDefaultTemplate(FindResource("DefaultString") as DataTemplate,
															  FindResource("DefaultInt") as DataTemplate,
															  FindResource("DefaultLong") as DataTemplate,
															  FindResource("DefaultDecimal") as DataTemplate,
															  FindResource("DefaultFecha") as DataTemplate,
															  FindResource("DefaultBool") as DataTemplate,
															  FindResource("DefaultEntidad") as DataTemplate);
						break;

					case "DetailBarManager":
						DetailBarManager = (sender as BarManager);
						break;

					case "ListBarDetail":
						ListBarDetail = (sender as BarContainerControl);
						break;

					case "TxtQuery":
						TxtQuery = sender as RichTextBox;
						// With no current query the editor stays empty; RowSelected fills it
						// later.
						if (Actual == null)
							break;

						try
						{
							_IsSettingQuery = true;
							SetActualQueryTextOnEditor();
						}
						finally
						{
							_IsSettingQuery = false;
						}
						break;

					case "cmbRoles":
						cmbRoles = (sender as ComboBoxEdit);
						break;
				}

				if (DetailGrid != null && DetailBarManager != null && ListBarDetail != null)
					CreateBarManagerItemsAndBars();
			}
			catch (Exception ex)
			{ ExceptionHandler.HandleException(ex, this); }
		}

		/// <summary>
		/// Replaces the editor contents with Actual.Query as a single paragraph. Without
		/// _IsSettingQuery set, as in bCreateParamsDetail_ItemClick, the rewrite marks the record
		/// modified.
		/// </summary>
		void SetActualQueryTextOnEditor()
		{
			TxtQuery.Document.Blocks.Clear();
			TxtQuery.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(Actual.Query)));
		}

		void bCreateParamsDetail_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				//Al final los guardo con @ los parámetros... Hay que subirlo a la query y volver a iniciar todo
				Actual.Query = Regex.Replace(GetText(), @"\@\w+\b", match => "{" + match.ToString().Substring(1) + "}");
				SetActualQueryTextOnEditor();

				//ahora obtengo los nombres
				string[] lineas = Actual.Query.Split(new string[] { "\n" }, StringSplitOptions.None);

				if (lineas.Length == 0)
					return;

				string texto = "";

				// Drops everything after "--" on each line, so names inside SQL line comments are
				// ignored. Lines are joined with spaces.
				foreach (string s in lineas)
				{
					if (s.Contains("--"))
						texto += s.Substring(0, s.IndexOf("--")) + " ";
					else
						texto += s + " ";
				}

				// Tomo los parmámetros de esta forma
				// {parami}

				int index = texto.IndexOf("{");
				List<string> paramNames = new List<string>();

				// Each pass takes the text between the next '{' and the following '}', rejects
				// names with spaces, and cuts texto past the closing brace. "{desde} AND {hasta}"
				// yields DESDE and HASTA, both uppercased. A '{' with no later '}' makes Substring
				// throw.
				while (index != -1)
				{
					string paramName = texto.Substring(index + 1);
					paramName = paramName.Substring(0, paramName.IndexOf("}"));

					if (paramName.Contains(" ")) throw new BusinessException("Los parámetros no pueden contener espacios", ExceptionType.ERROR);

					texto = texto.Substring(index + paramName.Length + 2);

					index = texto.IndexOf("{");

					paramNames.Add(paramName.Trim().ToUpper());
				}

				// Only names not already in ListDetail are added, with type TEXTO and orden
				// counting from 1 among the new entries. A repeated name is added once.
				int orden = 1;
				//Agrego los que no estén
				foreach (string param in paramNames)
				{
					if (!ListDetail.Any(x => x.Nombre.EqualsIgnoreCaseTrimmed(param)))
						ListDetail.Add(new ConsultaSQLParam { Nombre = param, Tipo = TipoParametroConsultaSQL.TEXTO, Orden = orden++ });
				}

				// Iterates over a copy so ListDetail can be changed inside the loop.
				var lst = ListDetail.ToList();
				//Lo quito los que ya no estén en la lista
				foreach (ConsultaSQLParam param in lst)
				{
					if (!paramNames.Any(x => x.EqualsIgnoreCaseTrimmed(param.Nombre)))
						ListDetail.Remove(param);
				}

				FixOrdenParametros();
				RaisePropertyChanged("Actual.Parametros");

			}
			catch (Exception ex)
			{ ExceptionHandler.HandleException(ex, this); }
		}

		/// <summary>
		/// When the Tipo cell is changing, the default value and entity are reset. Dato4 gets a
		/// sample for list types: ';'-separated values for VALOR_LIST, a SELECT template for
		/// QUERY_LIST, and empty for any other type.
		/// </summary>
		void TableView_CellValueChanging(object sender, CellValueChangedEventArgs e)
		{
			try
			{
				if (e.Column.FieldName == "Tipo")
				{
					if (e.Row == null)
						return;

					ConsultaSQLParam row = e.Row as ConsultaSQLParam;
					if (row == null) WindowExtensions.BreakIntoDebugger();
					row.ValorDefectoObj = null; //reseteo el valor defecto, falla en el valor 22 cuando cambia a 2 y está cargado a "01"
					row.Entidad = null;
					TipoParametroConsultaSQL tipo = (TipoParametroConsultaSQL)e.Value;
					if (tipo == TipoParametroConsultaSQL.VALOR_LIST)
						row.Dato4 = "Valor1;Valor2;Valor3";
					else if (tipo == TipoParametroConsultaSQL.QUERY_LIST)
						row.Dato4 = @"SELECT DISTINCT COL1 AS VALUE FROM NOMBRE_TABLA";
					else
						row.Dato4 = "";
				}
			}
			catch (Exception ex)
			{ ExceptionHandler.HandleException(ex, this); }
		}

		/// <summary>
		/// Any committed cell edit marks the screen as modified.
		/// </summary>
		void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
		{
			try
			{
				SetModified(sender as FrameworkElement);
			}
			catch (Exception ex)
			{ ExceptionHandler.HandleException(ex, this); }
		}



		#endregion

		#region Eventos
		
		/// <summary>
		/// Inserts "[constant]" at the editor caret by putting it on the clipboard and running
		/// Paste on TxtQuery, which overwrites the clipboard contents. Focus comes first so the
		/// editor receives the paste.
		/// </summary>
		void LstConstantes_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (StringUtils.IsNullOrWhiteSpace(SelectedConstant))
					return;

				TxtQuery.Focus();

				Clipboard.SetText("[" + SelectedConstant + "]");
				ApplicationCommands.Paste.Execute("[" + SelectedConstant + "]", TxtQuery);

			}
			catch (Exception ex)
			{ ExceptionHandler.HandleException(ex, this); }
		}
		/// <summary>
		/// Keeps the Tag of the first newly selected list item as the constant to insert.
		/// </summary>
		void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (e.AddedItems.Count <= 0)
					return;

				SelectedConstant = StringUtils.ToStringOrEmpty((e.AddedItems[0] as ListBoxItem).Tag);
			}
			catch (Exception ex)
			{ ExceptionHandler.HandleException(ex, this); }
		}

		/// <summary>
		/// Pushes the editor text and the parameter grid into Actual the same way SaveEntity does,
		/// without roles and without saving, then opens a ConsultasSQL popup for the current query.
		/// </summary>
		void BtnTest_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = WaitCursor())
				{
					Actual.Query = GetText();

					Actual.Parametros.Except(ListDetail).ToList().ForEach(x => Actual.Parametros.RemoveWithDelete(x));//quitamos los q ya no están
					ListDetail.Except(Actual.Parametros).ToList().ForEach(x => Actual.Parametros.Add(x));// agregamos los q no estén en la de la BD

					ConsultasSQL w = new ConsultasSQL(new BeldeVikApp(), Actual);
					w.ShowPopup(ContainerWindow, wait);
				}
			}
			catch (Exception ex)
			{ ExceptionHandler.HandleException(ex, this); }
		}

		/// <summary>
		/// Rebuilds the sub-group lookup from the distinct SubGrupo values of loaded queries in the
		/// selected group.
		/// </summary>
		private void CmbGrupos_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursor())
				{
					if (Actual == null) return;

					var grupo = Actual.Grupo;
					var list = MtoControl.ListItems.Cast<ConsultaSQL>().Where(x => x.Grupo == grupo).Select(x => x.SubGrupo).Distinct().ToList();
					(Resources["SubGruposLookup"] as CollectionViewSource).Source = list;
				}
			}
			catch (Exception ex)
			{ ExceptionHandler.HandleException(ex, this); }
		}

		/// <summary>
		/// Marks the record modified only for edits that report changes and happen outside
		/// code-driven loads.
		/// </summary>
		private void TxtQuery_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				var actualQuery = GetText();
				if (!_IsSettingQuery && e.Changes.Any())
					SetModified(TxtQuery);
			}
			catch (Exception ex)
			{ ExceptionHandler.HandleException(ex, this); }
		}

		/// <summary>
		/// Opens the entity selector that matches the focused parameter's Entidad and stores the
		/// pick as "ID=&lt;id&gt;;SHOW=&lt;text&gt;", the format NewItemList parses. If nothing is
		/// picked, retObj stays null and the parameter is left unchanged.
		/// </summary>
		private void BtnEntidad_DefaultButtonClick(object sender, RoutedEventArgs e)
		{
			try
			{
				ConsultaSQLParam param = (DetailGrid.GetFocusedRow() as ConsultaSQLParam);
				if (param == null)
					return;

				using (WaitCursorHelper wait = WaitCursor())
				{
					EntidadParametroConsultaSQL ent;
					// If Entidad does not parse, ent stays at its default value and goes to the
					// matching case or to the default throw.
					Enum.TryParse(param.Entidad, out ent);

					EntitySelectionData retObj = null;
					switch (ent)
					{
						case EntidadParametroConsultaSQL.SUCURSAL:
							retObj = base.App.SelectEntity<Sucursal>(ContainerWindow, wait);
							break;
						case EntidadParametroConsultaSQL.DEPOSITO:
							retObj = base.App.SelectEntity<Deposito>(ContainerWindow, wait);
							break;
						case EntidadParametroConsultaSQL.USUARIO:
							retObj = base.App.SelectEntity<Usuario>(ContainerWindow, wait);
							break;
						case EntidadParametroConsultaSQL.CLIENTE:
							retObj = base.App.SelectEntity<Cliente>(ContainerWindow, null);
							break;
						case EntidadParametroConsultaSQL.PRODUCTO:
							retObj = base.App.SelectEntity<ProductoEmpresa>(ContainerWindow, null);
							break;
						case EntidadParametroConsultaSQL.TEMPORADA:
							retObj = base.App.SelectEntity<Temporada>(ContainerWindow, wait);
							break;
						case EntidadParametroConsultaSQL.LISTA_PRECIO:
							retObj = base.App.SelectEntity<ListaPrecio>(ContainerWindow, wait);
							break;


						default:
							throw new NotImplementedException("Case de EntidadParametroConsultaSQL para '" + ent.ToString() + "'");
					}

					if (retObj != null)
					{
						param.ValorDefecto = "ID=" + retObj.ID.ToString()+";SHOW=" + retObj.ToString();
						param.ValorDefectoToShow = retObj.ToString();
						DetailGrid.RefreshData();
					}
				}
			}
			catch (Exception ex)
			{ ExceptionHandler.HandleException(ex, this); }
		}

		private void BtnEntidad_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// Evito q escriba pero dejo que se lo encuentre el enter que abre la ventana
				if (e.Key != Key.Return && e.Key != Key.Tab)
					e.Handled = true;
			}
			catch (Exception ex)
			{ ExceptionHandler.HandleException(ex, this); }
		}

		/// <summary>
		/// Moves the focused parameter one place earlier.
		/// </summary>
		private void RowUpButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				MoveOrden(-1);
			}
			catch (Exception ex)
			{ ExceptionHandler.HandleException(ex, this); }
		}


		/// <summary>
		/// Moves the focused parameter one place later.
		/// </summary>
		private void RowDownButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				MoveOrden(1);
			}
			catch (Exception ex)
			{ ExceptionHandler.HandleException(ex, this); }
		}
		#endregion

		#region Métodos

		/// <summary>
		/// Builds the detail toolbar once: a "generate parameters" button linked into an options
		/// bar docked in ListBarDetail. Later calls return early because the items already exist.
		/// </summary>
		void CreateBarManagerItemsAndBars()
		{
			if (DetailBarManager != null)
			{
				if (DetailBarManager.Items.Any())
					return;

				DetailBarManager.Bars.Clear();
				DetailBarManager.Items.Clear();

				BarButtonItem bCreateParamsDetail = new BarButtonItem() { Name = "bCreateParamsDetail", Content = Properties.Labels.MtoConsultaSQL_GenerarParametros };
					bCreateParamsDetail.ItemClick += new ItemClickEventHandler(bCreateParamsDetail_ItemClick);
				DetailBarManager.Items.Add(bCreateParamsDetail);

				Bar opcionesBar = new Bar()
				{
					Caption = Properties.Labels.OptionsBarCaption,
					UseWholeRow = DevExpress.Utils.DefaultBoolean.True,
					AllowQuickCustomization = DevExpress.Utils.DefaultBoolean.False,
					ShowDragWidget = false,
					GlyphSize = GlyphSize.Small,
					DockInfo = new BarDockInfo { ContainerName = "ListBarDetail" }
				};
				opcionesBar.ItemLinks.Add(new BarButtonItemLink { BarItemName = "bCreateParamsDetail" });
				opcionesBar.ItemLinks.Add(new BarItemLinkSeparator());
				opcionesBar.ItemLinks.Add(new BarItemLinkSeparator());
				DetailBarManager.Bars.Add(opcionesBar);
				ListBarDetail.Name = "ListBarDetail";
			}
		}

		/// <summary>
		/// Starts change tracking on Actual.Parametros before copying its parameters into
		/// ListDetail, then loads the query text into the editor with _IsSettingQuery set.
		/// </summary>
		public override void RowSelected()
		{
			base.RowSelected();
			ListDetail.Clear();
			
			if (Actual != null)
			{
				Actual.Parametros.StartCollectionTrackings();
				foreach (var parametro in Actual.Parametros)
					ListDetail.Add(parametro);

				if (TxtQuery != null)
				{
					try
					{
						_IsSettingQuery = true;
						TxtQuery.Document.Blocks.Clear();
						TxtQuery.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(Actual.Query)));
					}
					finally
					{
						_IsSettingQuery = false;
					}
				}
			}
		}

		/// <summary>
		/// Empties the parameter grid for the new record.
		/// </summary>
		public override void BarNewItemClicked()
		{
			base.BarNewItemClicked();
			ListDetail.Clear();
		}

		/// <summary>
		/// Returns the plain text of the whole editor document, trimmed, so the newline that closes
		/// the last paragraph is dropped. Null text becomes "".
		/// </summary>
		string GetText()
		{
			System.Windows.Documents.TextRange textRange = new System.Windows.Documents.TextRange(TxtQuery.Document.ContentStart, TxtQuery.Document.ContentEnd);
			string text = textRange.Text;
			if (text == null) text = "";
			return text.Trim();
		}

		/// <summary>
		/// Swaps Orden between the focused row and the parameter holding the target order. Moving
		/// order 2 up (i = -1) gives target 1: the row becomes 1, the other becomes 2, and focus
		/// follows the row. Moving past either end changes nothing beyond renumbering. A focused
		/// row is required when there are at least two parameters.
		/// </summary>
		void MoveOrden(int i)
		{
			if (Actual.Parametros.Count <= 1)
				return;

			ConsultaSQLParam row = (ConsultaSQLParam)DetailGrid.GetFocusedRow();
			int newOrden = row.Orden + i;

			if (newOrden > 0 && newOrden <= Actual.Parametros.Count)
			{
				int rowHandle = DetailGrid.View.FocusedRowHandle;

				ConsultaSQLParam other = Actual.Parametros.Where(x => x.Orden == newOrden).FirstOrDefault();

				if (other != null)
				{
					row.Orden += i;
					other.Orden -= i;

					DetailGrid.RefreshData();
					DetailGrid.View.FocusedRowHandle = rowHandle + i;

					IsModified = true;
				}
			}
			
			FixOrdenParametros();
		}

		#endregion
					
		
		
		
	}
}
