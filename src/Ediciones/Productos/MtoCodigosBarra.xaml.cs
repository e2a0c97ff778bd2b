/*
 * Bulk-edits the barcodes of many SKUs in one grid. A search turns each SKUEmpresaSelectionData
 * result into a SKUEmpresaCodigo row and pads every row's code list to the same length. It then
 * shows or creates unbound columns named ColCodigo_N. GridData_CustomUnboundColumnData maps column
 * N to the row's Nth non-internal code, for both reading and writing. Saving sends the whole SKUs
 * list to ServerFacade.SaveCodigosBarra and clears the row flags. The SKUs list is shared by the
 * grid, the selection helper, validation and the add-code button, and it is replaced on every
 * search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;

using DevExpress.Xpf.Grid;
using IPoint.Commons.UI;
using IPoint.Commons.UI.Util;
using IPoint.Commons;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;

namespace BeldeVik.Ediciones.Productos
{
    /// <summary>
    /// Interaction logic for MtoCodigosBarra.xaml.
    /// </summary>
    public partial class MtoCodigosBarra : CasoUso
    {
        /// <summary>
        /// Set while columns are hidden, shown or added, so unbound-data requests raised in the
        /// meantime are ignored.
        /// </summary>
        bool _IsUpdatingColumns = false;
        /// <summary>
        /// Hides the base Facade with a ServerFacade view. The constructor rejects any other
        /// facade, so later calls can use it without a null check.
        /// </summary>
        private ServerFacade Facade { get { return base.Facade as ServerFacade; } }

        List<SKUEmpresaCodigo> SKUs { get; set; }

        private SKUEmpresaSelectionDataHelper _SKUHelper;

        public MtoCodigosBarra(IIPointApp app)
            : base(app)
        {
            if (Facade == null) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");
            SKUs = new List<SKUEmpresaCodigo>();

            InitializeComponent();

            SKUFilter.Init(Facade, base._QueryHelper, app);

            // The lambda reads SKUs on every call, not once, so it keeps mapping grid row indexes
            // to the right SKUEmpresa after a search replaces the list.
            _SKUHelper = new SKUEmpresaSelectionDataHelper(this.GridData, 
                showCategories, BarManager, (int idx) =>
                {
                    return SKUs[idx].SKUEmpresa;
                });
        }

        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            Facade.SaveCodigosBarra(SKUs);
            // Flags are cleared only after SaveCodigosBarra returns, so an exception leaves the
            // rows still marked as pending.
            SKUs.ForEach(x => x.IsModified = false);
            GridData.RefreshData();

            MessageHandler.ShowInformationMessage(this.ContainerWindow, IPoint.Commons.Properties.Messages.SaveSucceded, wait);
            return true;
        }

        public override bool Close(WaitCursorHelper wait)
        {
            // Recomputed from the rows so that the base Close prompts about unsaved work only when
            // a row is flagged.
            IsModified = SKUs.Where(x => x.IsModified).Any();
            return base.Close(wait);
        }
    
        public override FrameworkElement ContentTitleElement
        {
            get { return this.ContentTitle; }
        }

        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    GridControlHelper.HandleSearch(this.GridData, wait, waitCursor =>
                    {
                        // False only when the user cancels the save prompt, which aborts the
                        // search and keeps the current rows.
                        bool ContinuarLuego = true;
                        bool HayCambios = SKUs.Where(x => x.IsModified).Any();
                        if (HayCambios)
                        {
                            //se revisa qué hacer con los cambios pendientes.
                            base.IsModified = true;
                            switch (PromptSave(waitCursor))
                            {
                                case PromptSaveResult.Yes:
                                    base.Save(false, waitCursor);
                                    break;
                                case PromptSaveResult.Cancel:
                                    ContinuarLuego = false;
                                    break; case PromptSaveResult.No:
                                    break;
                            }
                            base.IsModified = false;
                        }
                        //se continua con la operación luego de resolver los cambios pendientes
                        if (!ContinuarLuego) return;

                        var Source = SKUFilter.ExcecuteSearch(waitCursor).Cast<SKUEmpresaSelectionData>().ToList();

                        //se averigua la mayor cantidad de códigos de barra de un SKU.
                        int MaxCodigos = Source.Count > 0 ? Source.Max(x => x.CodigosBarra.Count()) : 0;

                        SKUs = new List<SKUEmpresaCodigo>();
                        foreach (var s in Source)
                        {
                            var p = new SKUEmpresaCodigo()
                            {
                                SKUEmpresa = s,
                                IDSKUEmpresa = s.ID,
                                Calidad = s.Calidad,
                                EsSaldo = s.EsSaldo,
                                IDProducto = s.IDProducto,
                                Producto = s.Producto,
                                ProductoCodigo = s.ProductoCodigo,
                                Talle = s.Talle?.Nombre,
                                TemporadaNombre = s.TemporadaNombre,
                                Proveedor = s.Proveedor,
                                CodigosBarra = s.CodigosBarra.Select(c =>
                                    new SKUEmpresaCodigoCodigoBarras
                                    {
                                        IDCodigoBarras = c.Item3,
                                        CodigoBarras = c.Item1,
                                        EsInterno = c.Item2,
                                    }).ToList()
                            };
                            while (p.CodigosBarra.Count < MaxCodigos) p.CodigosBarra.Add(new SKUEmpresaCodigoCodigoBarras());


                            SKUs.Add(p);
                        }
                        try
                        {
                            _IsUpdatingColumns = true;

                            //ocultar las columnas que no se usan.
                            GridData.Columns.Where(x => x.FieldName.StartsWith("ColCodigo_")).ToList().ForEach(x => x.Visible = x.ShowInColumnChooser = false);

                            //mostrar las columnas que sí se usan y agregar las que falten.
                            for (int i = 0; i < MaxCodigos - 1; i++)
                            {
                                var c = GridData.Columns.Where(x => x.FieldName == "ColCodigo_" + (i + 1).ToString()).FirstOrDefault();
                                if (c != null)
                                {
                                    c.Visible = c.ShowInColumnChooser = true;
                                    continue;
                                }
                                //no existia la columna.
                                var colCodigo = new GridColumn();
                                colCodigo.FieldName = "ColCodigo_" + (i + 1).ToString();
                                colCodigo.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
                                colCodigo.Header = IPoint.Commons.Properties.EntitiesFields.Property_Codigo + " " + (i + 1).ToString();
                                colCodigo.Width = 105;
                                colCodigo.UnboundType = DevExpress.Data.UnboundColumnType.String;
                                // The Tag holds the 1-based position that
                                // GridData_CustomUnboundColumnData uses to pick the code.
                                colCodigo.Tag = i + 1;
                                colCodigo.Validate += ColCodigo_Validate;
                                GridData.Columns.Add(colCodigo);
                            }
                            bNewCodigo.Content = MaxCodigos > 0 ? StringUtils.FormatString(Properties.Labels.MtoCodigosBarra_AgregarCodigoX, MaxCodigos) : "";

                        }
                        finally
                        {
                            _IsUpdatingColumns = false;
                        }
                        // Clearing ItemsSource first makes the grid rebind to the new list
                        // instance instead of keeping the old binding.
                        this.GridData.ItemsSource = null;
                        this.GridData.ItemsSource = SKUs;
                        GridData.RefreshData();
                    });

                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursor())
                {
                    // Only the grid filter and the search criteria are cleared. The loaded rows
                    // stay in the grid.
                    if (this.GridData != null) this.GridData.FilterString = null;
                    if (this.SKUFilter != null) this.SKUFilter.ClearFilter();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        //VALIDAR
        private void ColCodigo_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                SKUEmpresaCodigo p = e.Row as SKUEmpresaCodigo;
                string NuevoValor = StringUtils.TrimOrEmpty(StringUtils.ToStringOrEmpty(e.Value));
                // A blank value always passes, so a code can be erased.
                if (StringUtils.IsNullOrWhiteSpace(NuevoValor)) return;

                // Compares, ignoring case, against the row's non-null codes. A match flags the
                // cell with a critical error that shows the repeated value.
                bool CodigoRepetido = p.CodigosBarraNotNull.Where(x => x.CodigoBarras.ToUpper().Equals(NuevoValor.ToUpper())).Any();
                if (CodigoRepetido) e.SetError(StringUtils.FormatString(Properties.Labels.MtoCodigosBarra_CodigoRepeitdo, NuevoValor), DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);

            } catch(Exception ex) { ExceptionHandler.HandleException(ex, this); }
        }


        //UNBOUND COLUMNS
        private void GridData_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            try
            {
                if (_IsUpdatingColumns) return;
                if(e.Column.FieldName.StartsWith("ColCodigo_"))
                {
                    // ListSourceRowIndex indexes SKUs directly, so the grid's ItemsSource must be
                    // that same list.
                    var p = SKUs[e.ListSourceRowIndex];
                    int NroColumna = (int)e.Column.Tag;
                    // Internal codes are skipped. For example, with codes [internal A, B, blank]
                    // column 1 maps to B and column 2 to the blank entry. Any column past the end
                    // reads as empty and ignores writes.
                    if (NroColumna > p.CodigosBarra.Where(x => !x.EsInterno).Count()) return;//no existe ese codigo.
                    var c = p.CodigosBarra.Where(x => !x.EsInterno).ElementAt(NroColumna - 1);

                    if (e.IsGetData)
                    {
                        e.Value = c.CodigoBarras;
                    }
                    if (e.IsSetData)
                    {
                        // The entry is flagged only when the text really changes, so rewriting the
                        // same value marks nothing.
                        if (c.CodigoBarras != StringUtils.ToStringOrEmpty(e.Value))
                        {
                            c.CodigoBarras = StringUtils.ToStringOrEmpty(e.Value);
                            c.IsModified = true;
                        }
                    }
                }  
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bNewCodigo_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // After a search every row has the same count, so this equals the padded length.
                // With 0 there are no rows or codes, and nothing happens.
                int MaxCodigos = SKUs.Count > 0 ? SKUs.Max(x => x.CodigosBarra.Count()) : 0;
                if (MaxCodigos == 0) return;
                //se agrega un codigo a todos los Skus
                foreach (var s in SKUs) s.CodigosBarra.Add(new SKUEmpresaCodigoCodigoBarras());
                
                this.GridData.BeginDataUpdate();

                GridColumn Col;
                Col = new GridColumn();
                // The new column number equals the old count. For example, with 3 codes per row it
                // creates ColCodigo_3 and the label moves on to code 4.
                Col.FieldName = "ColCodigo_" + MaxCodigos.ToString();
                Col.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
                Col.Header = IPoint.Commons.Properties.EntitiesFields.Property_Codigo + " " + MaxCodigos.ToString();
                Col.Width = 105;
                Col.UnboundType = DevExpress.Data.UnboundColumnType.String;
                Col.Tag = MaxCodigos;
                Col.Validate += ColCodigo_Validate;
                GridData.Columns.Add(Col);

                GridData.EndDataUpdate();
                bNewCodigo.Content = MaxCodigos > 0 ? StringUtils.FormatString(Properties.Labels.MtoCodigosBarra_AgregarCodigoX, MaxCodigos + 1) : "";
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TableView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                 SKUEmpresaCodigo p = e.Row as SKUEmpresaCodigo;

                
                // Refreshes the edited row so its unbound code cells are read again from the SKU
                // data.
                GridData.RefreshRow(e.RowHandle);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
