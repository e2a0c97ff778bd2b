/*
 * Edits TalleriaProducto records by moving Talle items between two list boxes: the record's own
 * Talles and NotSelectedTalles, which holds every other loaded Talle. The list boxes and buttons
 * are captured from their Loaded events by Tag, and EnableTallesControls does nothing until all
 * four are known. UpdateTalles rebuilds the unselected list whenever the current item changes or a
 * new one is started. The select and unselect buttons move the chosen items between the two
 * collections and mark the window modified. When SetDialogResultAfterSave is set, a successful
 * save also closes the window with a positive result.
 */
using IPoint.Common.BL;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Mantenimientos
{
    /// <summary>
    /// Interaction logic for MtoTallerias.xaml
    /// </summary>
    public partial class MtoTallerias : MtoBasico<TalleriaProducto>
    {
        /// <summary>
        /// Assigned in Controls_Loaded from each element's Tag; each stays null until that element
        /// has loaded.
        /// </summary>
        public ListBox LstSelected;
        public ListBox LstNotSelected;
        public Button BtnSelect;
        public Button BtnUnselect;
        /// <summary>
        /// Every Talle, loaded once in Initialize; UpdateTalles subtracts the current item's Talles
        /// from it.
        /// </summary>
        private List<Talle> _AllTalles;
        public ObservableCollection<Talle> NotSelectedTalles { get; set; }
        /// <summary>
        /// Set by a caller that opens this window and expects a result; see DoSave.
        /// </summary>
        public bool SetDialogResultAfterSave { get; set; }

        public ServerFacade ServerFacade { get { return (ServerFacade)Facade; } }


        public MtoTallerias(IIPointApp app)
            : base(app)
        {
        }

        protected override List<TalleriaProducto> NewItemList()
        {
            return Facade.GetAllObject<TalleriaProducto>(_QueryHelper, true, x=> x.Talles);
        }
        protected override void SaveEntity(TalleriaProducto e, WaitCursorHelper wait)
        {
            ServerFacade.SaveTalleriaProducto(e);
        }
        
        protected override void DeleteEntity(TalleriaProducto e, WaitCursorHelper wait)
        {
            ServerFacade.DeleteTalleriaProducto(e);
        }

        protected override InitParams Initialize()
        {
            // Created and filled before InitializeComponent so that bindings find a non-null
            // collection.
            NotSelectedTalles = new ObservableCollection<Talle>();
            _AllTalles = Facade.GetAllObject<Talle>(_QueryHelper, true);
            InitializeComponent();
            return new InitParams { ControlBasico = MtoControl, CanRemove = true };
        }

        public override void ActualChanged()
        {
            base.ActualChanged();
            // Runs after the base handling, so it reads whatever Actual is current at that point.
            UpdateTalles();
        }

        public override void UpdateControls()
        {
            base.UpdateControls();
            EnableTallesControls();
        }

        public override void BarNewItemClicked()
        {
            base.BarNewItemClicked();
            UpdateTalles();
        }
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            var result = base.DoSave(closing, wait);
            // Only a successful save closes the window; a failed save leaves it open.
            if (result && SetDialogResultAfterSave)
            {
                CasoResult = true;
                Close(wait);
            }
            return result;
        }

        #region Events

        private void Controls_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // This is a local, so the height limits below apply only during the GrdContent
                // element's own Loaded call, and only to list boxes that loaded earlier.
                Grid grdContent = null;
                switch ((sender as FrameworkElement).Tag.ToString())
                {
                    case "LstSelected":
                        LstSelected = sender as ListBox;
                        break;
                    case "LstNotSelected":
                        LstNotSelected = sender as ListBox;
                        break;
                    case "BtnSelect":
                        BtnSelect = sender as Button;
                        break;
                    case "BtnUnselect":
                        BtnUnselect = sender as Button;
                        break;
                    case "GrdContent":
                        grdContent = sender as Grid;
                        break;
                }
                if (LstSelected != null && grdContent != null)
                    LstSelected.MaxHeight = this.ActualHeight - grdContent.ActualHeight - 190;
                if (LstNotSelected != null && grdContent != null)
                    LstNotSelected.MaxHeight = this.ActualHeight - grdContent.ActualHeight - 190;


            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void LstSelected_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                EnableTallesControls();
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        private void LstNotSelected_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                EnableTallesControls();
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Walks backwards because removing from NotSelectedTalles can shrink the
                // SelectedItems of a list bound to it; counting down keeps the remaining indexes
                // valid.
                for (int i = LstNotSelected.SelectedItems.Count - 1; i >= 0; i--)
                {
                    var t = LstNotSelected.SelectedItems[i] as Talle;
                    Actual.Talles.Add(t);
                    NotSelectedTalles.Remove(t);
                }

                // Both lists are passed so that each one is flagged as changed.
                SetModified(LstSelected);
                SetModified(LstNotSelected);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnUnselect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                for (int i = LstSelected.SelectedItems.Count - 1; i >= 0; i--)
                {
                    var t = LstSelected.SelectedItems[i] as Talle;
                    NotSelectedTalles.Add(t);
                    Actual.Talles.Remove(t);
                }
                SetModified(LstSelected);
                SetModified(LstNotSelected);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region Private Methods

        private void UpdateTalles()
        {
            // Cleared before the null check so that the list is empty when there is no current
            // item.
            NotSelectedTalles.Clear();
            if (Actual == null)
                return;

            // Except uses the Talle type's equality and drops duplicates, and the rest is sorted
            // by Orden, then Codigo. Example: with all talles A, B and C, and B already in the
            // record, the list holds A and C.
            List<Talle> notSelected = _AllTalles.Except(Actual.Talles).OrderBy(x => x.Orden).ThenBy(x => x.Codigo).ToList();
            foreach (var t in notSelected)
                NotSelectedTalles.Add(t); 

            EnableTallesControls();
        }

        private void EnableTallesControls()
        {
            if (BtnUnselect == null || BtnSelect == null || LstSelected == null || LstNotSelected == null)
                return;

            // Moving talles is allowed only in an edit state, and each button also needs a
            // selection in its source list.
            bool enabled = State != EditState.NONE;

            BtnUnselect.IsEnabled = enabled && LstSelected.SelectedItems.Count > 0;
            BtnSelect.IsEnabled = enabled && LstNotSelected.SelectedItems.Count > 0;
        }

        #endregion
    }
}
