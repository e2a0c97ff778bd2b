/*
 * Edits a DataImportFormat's ordered, comma-separated field list through two lists: the fields
 * still available and the fields selected in import order. Choosing a format type rebuilds
 * AllFields from the entity's import data, puts an ignore field first, and calls ActualChanged.
 * ActualChanged splits Actual.Fields to fill the selected list and puts the remaining fields in
 * the available list. Buttons and double clicks move fields between the lists or reorder them and
 * mark the form modified, and UpdateActualFields writes the selected order back into Fields before
 * a save or a preview. Saving and previewing are refused while any required field is still only
 * available.
 */
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Entities.Utils.DataImportFormatTypes;
using BeldeVik.Properties;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for MtoDataImportFormat.xaml
    /// </summary>
    public partial class MtoDataImportFormat : MtoBasico<DataImportFormat>
    {
		/// <summary>
		/// Fields offered by the current format type, with the ignore field at index 0; replaced on
		/// each type change and read by ActualChanged to rebuild both lists.
		/// </summary>
		private List<DataImportFormatField> AllFields;
		/// <summary>
		/// Field name to mapping, built from the same import data as AllFields and passed to the
		/// preview window; stays null until a type is chosen while Actual is set.
		/// </summary>
		private Dictionary<string, string> FieldsDataMapping;
		/// <summary>
		/// Template controls captured by Controls_Loaded through their Tag; they stay null until
		/// their Loaded event fires, and the handlers that use them rely on that having happened.
		/// </summary>
		private ListBoxEdit ListAvailableFields;
		private ListBoxEdit ListSelectedFields;
		private Button BtnUpField;
		private Button BtnDownField;
		private Button BtnAddField;
		private Button BtnRemoveField;
		private TextBlock LblCantCampos;

		/// <summary>
		/// ActualChanged replaces both collections with new instances and raises property change so
		/// the bindings follow the new objects.
		/// </summary>
		public ObservableCollection<DataImportFormatField> FieldsAvailable { get; set; }
		public ObservableCollection<DataImportFormatField> FieldsSelected { get; set; }

		#region Constructors
		public MtoDataImportFormat(IIPointApp app) : base(app)
        {
			// Starting empty lets ActualChanged run before any type is chosen, leaving only the
			// ignore field available.
			AllFields = new List<DataImportFormatField>();
		}
		#endregion

		#region Overrides

		protected override List<DataImportFormat> NewItemList()
        {
            return Facade.GetAllObject<DataImportFormat>(_QueryHelper, true);
        }

		protected override void SaveEntity(DataImportFormat e, WaitCursorHelper wait)
		{
			// Fields is rebuilt from the selected list first, otherwise the facade would store the
			// order as it was loaded.
			UpdateActualFields(e);

			Facade.SaveDataImportFormat(e);
		}

		protected override void DeleteEntity(DataImportFormat e, WaitCursorHelper wait)
		{
			base.DeleteEntity(e, wait);
		}

		protected override InitParams Initialize()
        {
            // InitializeComponent must run here so MtoControl exists before it is handed to the
            // base class.
            InitializeComponent();

            return new InitParams
            {
                ControlBasico = MtoControl,
                CanRemove = true,
            };
        }

		/// <summary>
		/// Rebuilds both lists from Actual.Fields, giving each ignore entry its own numbered copy:
		/// with Fields "A,X,B,X", where X is the ignore label, the selected list becomes A, "X
		/// (1)", B, "X (2)". Names not found in AllFields are dropped.
		/// </summary>
		public override void ActualChanged()
		{
			FieldsSelected = new ObservableCollection<DataImportFormatField>();
			FieldsAvailable = new ObservableCollection<DataImportFormatField>();
			FieldsAvailable.Add(CreateIgnoreField());

			if (Actual != null && !String.IsNullOrWhiteSpace(Actual.Fields))
			{
				// Splits on commas only, without trimming, so each name must match an AllFields
				// entry exactly.
				var aux = Actual.Fields.Split(new[] { ',' });

				foreach (var field in aux)
				{
					if (field == Labels.MtoDataImportFormat_IgnoreField)
					{
						var aField = CreateIgnoreField();
						// The number counts ignore entries already selected plus one; it only
						// tells copies apart in the list and UpdateActualFields strips it again.
						aField.Nombre += " (" + (FieldsSelected.Where(x => x.Nombre.StartsWith(Labels.MtoDataImportFormat_IgnoreField)).Count() + 1).ToString() + ")";
						FieldsSelected.Add(aField);
					}
					else
					{
						var auxField = AllFields.Where(x => x.Nombre == field).FirstOrDefault();
						if (auxField != null)
							FieldsSelected.Add(auxField);
					}
				}

				// A field goes to the available list only if it is in neither list, so a selected
				// field is not offered twice.
				foreach (var field in AllFields)
				{
					if (!FieldsSelected.Contains(field) && !FieldsAvailable.Contains(field))
						FieldsAvailable.Add(field);
				}

				RaisePropertyChanged(x => x.FieldsSelected);
				RaisePropertyChanged(x => x.FieldsAvailable);
				// The label may not be loaded yet on the first call.
				if (LblCantCampos != null)
					LblCantCampos.Text = StringUtils.FormatString(Labels.MtoDataImportFormat_CantCampos, FieldsSelected.Count);
			}
			else
				if (Actual == null || String.IsNullOrWhiteSpace(Actual.Fields))
				{
					// Null Actual or empty Fields: nothing is selected, every field in AllFields
					// becomes available, and the count label is left as it was.
					foreach (var field in AllFields)
					{
						if (!FieldsAvailable.Contains(field))
							FieldsAvailable.Add(field);
					}

					RaisePropertyChanged(x => x.FieldsSelected);
					RaisePropertyChanged(x => x.FieldsAvailable);
				}
		}

		/// <summary>
		/// For the four field buttons, enabling follows the current selection instead of b: Add
		/// needs an available selection, Remove a selected one, Up an item that is not first, Down
		/// one that is not last. Disabling, and every other control, goes to the base.
		/// </summary>
		public override void EnableControl(Control c, bool b)
		{
			bool aux = false;

			if (b)
			{
				if (c == BtnAddField)
				{
					c.IsEnabled = ListAvailableFields.SelectedItem != null;
					aux = true;
				}
				else
					if (c == BtnRemoveField)
					{
						c.IsEnabled = ListSelectedFields.SelectedItem != null;
						aux = true;
					}
					else
						if (c == BtnUpField)
						{
							var f = ListSelectedFields.SelectedItem as DataImportFormatField;
							var i = FieldsSelected.IndexOf(f);
							// IndexOf gives -1 when nothing is selected, so the button stays
							// disabled.
							c.IsEnabled = (i != -1 && i > 0);
							aux = true;
						}
						else
							if (c == BtnDownField)
							{
								var f = ListSelectedFields.SelectedItem as DataImportFormatField;
								var i = FieldsSelected.IndexOf(f);
								c.IsEnabled = (i != -1 && i < FieldsSelected.Count-1);
								aux = true;
							}
			}

			if(!aux)
				base.EnableControl(c, b);
		}
		#endregion

		#region Eventos
		private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unknown tags are ignored; a control with no Tag throws here and is reported
                // through ExceptionHandler.
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "ListAvailableFields":
                        ListAvailableFields = sender as ListBoxEdit;
                        break;
                    case "ListSelectedFields":
                        ListSelectedFields = sender as ListBoxEdit;
                        break;
                    case "BtnUpField":
                        BtnUpField = sender as Button;
                        break;
                    case "BtnDownField":
                        BtnDownField = sender as Button;
                        break;
                    case "BtnAddField":
                        BtnAddField = sender as Button;
                        break;
                    case "BtnRemoveField":
                        BtnRemoveField = sender as Button;
                        break;
                    case "LblCantCampos":
                        LblCantCampos = sender as TextBlock;
                        break;
						
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }

		private void CmbTipo_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			AllFields = new List<DataImportFormatField>();

			if (Actual != null)
            {
                // The field list depends on the chosen type, read from the entity with all product
                // categories; with Actual null only the ignore field is listed and
                // FieldsDataMapping is kept.
                var importData = Actual.GetImportData(PrincipalBase.AllCategoriasProducto);
                AllFields.AddRange(importData.GetFields());
                FieldsDataMapping = new Dictionary<string, string>();
                FieldsDataMapping = GetDataMappingsForPreview(importData);
            }

            // Inserted after AddRange so the ignore field ends up at index 0.
            AllFields.Insert(0, CreateIgnoreField());
            ActualChanged();
		}

		private static DataImportFormatField CreateIgnoreField()
		{
			return new DataImportFormatField(Labels.MtoDataImportFormat_IgnoreField, "", false);
		}
		/// <summary>
		/// Dictionary.Add throws ArgumentException on a repeated Nombre, so the type's field names
		/// must be unique.
		/// </summary>
		public static Dictionary<string, string> GetDataMappingsForPreview(DataImportFormatType type)
        {
            var dict = new Dictionary<string, string>();
            foreach (var iField in type.GetFields())
            {
                dict.Add(iField.Nombre, iField.Mapeo);
            }
            return dict;
        }

		private void ListAvailableFields_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			var f = ListAvailableFields.SelectedItem as DataImportFormatField;
			BtnAddField.IsEnabled = f != null;
		}

		/// <summary>
		/// Named fields move from available to selected; the ignore field stays available and a
		/// numbered copy is added instead, so it can be used many times. After the new item is
		/// selected, both selection handlers refresh the button states.
		/// </summary>
		private void BtnAddField_Click(object sender, RoutedEventArgs e)
		{
			var f = ListAvailableFields.SelectedItem as DataImportFormatField;
			if (f != null)
			{
				if (f.Nombre != Labels.MtoDataImportFormat_IgnoreField)
					FieldsAvailable.Remove(f);
				else
				{
					f = CreateIgnoreField();
					f.Nombre += " (" + (FieldsSelected.Where(x => x.Nombre.StartsWith(Labels.MtoDataImportFormat_IgnoreField)).Count() + 1).ToString() + ")";
				}

				FieldsSelected.Add(f);
				ListSelectedFields.SelectedIndex = FieldsSelected.IndexOf(f);
				ListSelectedFields_SelectedIndexChanged(sender, e);
				ListAvailableFields_SelectedIndexChanged(sender, e);
				SetModified(sender as FrameworkElement);
			}

			// Updated even when nothing was selected.
			LblCantCampos.Text = StringUtils.FormatString(Labels.MtoDataImportFormat_CantCampos, FieldsSelected.Count);
		}

		/// <summary>
		/// Numbered ignore copies are discarded rather than returned, because the available list
		/// keeps its own ignore field.
		/// </summary>
		private void BtnRemoveField_Click(object sender, RoutedEventArgs e)
		{
			var f = ListSelectedFields.SelectedItem as DataImportFormatField;
			if (f != null)
			{
				FieldsSelected.Remove(f);
				if (!f.Nombre.StartsWith(Labels.MtoDataImportFormat_IgnoreField))
					FieldsAvailable.Add(f);
				// For a discarded ignore copy IndexOf returns -1, which clears the available
				// selection.
				ListAvailableFields.SelectedIndex = FieldsAvailable.IndexOf(f);
				ListSelectedFields_SelectedIndexChanged(sender, e);
				ListAvailableFields_SelectedIndexChanged(sender, e);
				SetModified(sender as FrameworkElement);
			}

			LblCantCampos.Text = StringUtils.FormatString(Labels.MtoDataImportFormat_CantCampos, FieldsSelected.Count);

		}

		private void ListSelectedFields_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			var f = ListSelectedFields.SelectedItem as DataImportFormatField;
			BtnRemoveField.IsEnabled = f != null;
			if (f == null)
			{
				BtnUpField.IsEnabled = false;
				BtnDownField.IsEnabled = false;
			}
			else
			{
				var i = FieldsSelected.IndexOf(f);
				BtnUpField.IsEnabled = i > 0;
				BtnDownField.IsEnabled = i < FieldsSelected.Count - 1;
			}
		}

		/// <summary>
		/// Moves by removing and reinserting one place earlier: moving C in [A,B,C] removes it to
		/// give [A,B], inserts at 1 for [A,C,B], and selects index 1.
		/// </summary>
		private void BtnUpField_Click(object sender, RoutedEventArgs e)
		{
			var f = ListSelectedFields.SelectedItem as DataImportFormatField;
			var i = FieldsSelected.IndexOf(f);
			if (i != -1 && i > 0)
			{
				FieldsSelected.Remove(f);
				FieldsSelected.Insert(i - 1, f);
				ListSelectedFields.SelectedIndex = i - 1;
				SetModified(sender as FrameworkElement);
			}

			ListSelectedFields_SelectedIndexChanged(sender, e);
		}

		/// <summary>
		/// Mirror of the up move: moving A in [A,B,C] gives [B,C], then inserts at 1 for [B,A,C].
		/// </summary>
		private void BtnDownField_Click(object sender, RoutedEventArgs e)
		{
			var f = ListSelectedFields.SelectedItem as DataImportFormatField;
			var i = FieldsSelected.IndexOf(f);
			if (i != -1 && i < FieldsSelected.Count-1)
			{
				FieldsSelected.Remove(f);
				FieldsSelected.Insert(i + 1, f);
				ListSelectedFields.SelectedIndex = i + 1;
				SetModified(sender as FrameworkElement);
			}

			ListSelectedFields_SelectedIndexChanged(sender, e);
		}
        
        /// <summary>
        /// Preview of a sample file: the selected fields are written into Actual without saving,
        /// the file's first line is shown so the user can choose to skip it as a header, then the
        /// facade parses the file and a maximised preview window shows it with FieldsDataMapping.
        /// </summary>
        private void BrnTestConfiguration_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FieldsAvailable.Where(x => x.Requerido).Any())
                {
                    MessageHandler.ShowErrorMessage(ContainerWindow, Labels.DataImport_MissingParameters);
                    return;
                }

                var op = new OpenFileDialog();
                op.DefaultExt = ".txt";
                op.Filter = Labels.ArchivosDeDatos + " (*.txt,*.csv)|*.txt;*.csv";

                if (op.ShowDialog() == true)
                {
                    try
                    {
                        using (var wait = WaitCursor())
                        {
                            UpdateActualFields(Actual);

                            // First throws on an empty file, which ends in the invalid-file
                            // message below.
                            var firstLine = File.ReadLines(op.FileName).First();
                            bool ignoreFirstLine = MessageHandler.ShowConfirmationMessage(ContainerWindow, string.Format(Labels.ImportProduct_IgnoreFirstLine, firstLine));

                            var previewData = Facade.ParseDataFile(op.FileName, Actual, ignoreFirstLine);
                            MtoDataImportFormatPreview window2 = new MtoDataImportFormatPreview(previewData, FieldsDataMapping);
                            window2.WindowState = WindowState.Maximized;                            
                            window2.ShowWindowDialog(wait);
                        }
                    }
                    catch (BusinessException) { throw; }
                    catch (Exception ex)
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.DataImport_InvalidFile + Environment.NewLine + ex.Message);
                    }
                }
            }
            catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }     

        /// <summary>
        /// Joins the selected names with commas, turning numbered ignore copies back into the bare
        /// label so ActualChanged can recognise them: A, "X (1)", B becomes "A,X,B". An empty
        /// selection gives an empty string.
        /// </summary>
        private void UpdateActualFields(DataImportFormat e)
        {
            string fields = string.Empty;
            foreach (var field in FieldsSelected)
            {
                var value = field.Nombre;
                if (value.StartsWith(Labels.MtoDataImportFormat_IgnoreField))
                    value = Labels.MtoDataImportFormat_IgnoreField;
                fields += value + ",";
            }

            if (fields.EndsWith(","))
                fields = fields.Substring(0, fields.Length - 1);

            e.Fields = fields;
        }

		private void ListAvailableFields_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Hace que agregue el campo si se hizo doble click sobre el ListBoxItem y no sobre cualquier otro lado
			ListBoxEditItem listBoxEditItem = LayoutHelper.FindParentObject<ListBoxEditItem>(e.OriginalSource as DependencyObject);
			// The list is passed on as sender, so SetModified in the click handler receives the
			// list rather than a button.
			if (listBoxEditItem != null)
				BtnAddField_Click(sender, null);
		}

		private void ListSelectedFields_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Hace que remueva el campo si se hizo doble click sobre el ListBoxItem y no sobre cualquier otro lado
			ListBoxEditItem listBoxEditItem = LayoutHelper.FindParentObject<ListBoxEditItem>(e.OriginalSource as DependencyObject);
			if (listBoxEditItem != null)
				BtnRemoveField_Click(sender, null);
		}

		#endregion

		/// <summary>
		/// Same required-field check as the preview; if the check itself throws, the error is
		/// reported and the save still goes on to the base.
		/// </summary>
		protected override bool DoSave(bool closing, WaitCursorHelper wait)
		{
			try
			{
				if (FieldsAvailable.Where(x => x.Requerido).Any())
				{
					MessageHandler.ShowErrorMessage(ContainerWindow, Labels.DataImport_MissingParameters, wait);
					return false;
				}
			}
			catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }

			return base.DoSave(closing, wait);
		}

		/// <summary>
		/// Writes one header line made from the stored Fields with commas replaced by the
		/// separator, e.g. "A,B" with ";" gives "A;B". Unsaved changes to the lists are not
		/// included because UpdateActualFields is not called here. Without fields it returns
		/// silently; without a separator it throws a BusinessException.
		/// </summary>
		private void BtnExportTemplate_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (Actual == null || Actual.Fields == null)
					return;

				if (Actual.FieldSeparator == null)
					throw new BusinessException("!!!Ingrese un separador de campos");

				var fields = Actual.Fields.Replace(",", Actual.FieldSeparator);

				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
				saveFileDialog.Filter = "Archivo separado por comas (*.txt,*.csv)|*.txt;*.csv";
				saveFileDialog.RestoreDirectory = true;
				saveFileDialog.FileName = $"Template {Actual.Name}.csv";
				
				if (saveFileDialog.ShowDialog() == true)
				{
					StreamWriter sw = File.CreateText(saveFileDialog.FileName);
					sw.WriteLine(fields);
					sw.Close();
				}

				// abrir el template
				try
				{
					// Opens the file with its default program; any failure is ignored.
					System.Diagnostics.Process.Start(saveFileDialog.FileName);
				}
				catch
				{
				}

			}
			catch (Exception ex) { ExceptionHandler.HandleException(ex, this); }
		}
	}
}
