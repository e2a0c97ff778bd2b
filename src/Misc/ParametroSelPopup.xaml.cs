/*
 * Shows a modal list of Parametro items in a grid and lets the user pick one. Moving the focus
 * updates SelectedParam and enables the accept button only when a parameter is focused. The accept
 * button or a double-click on a row closes the dialog with DialogResult true, and the caller then
 * reads SelectedParam. With no selection, both actions leave the dialog open.
 */
using System.Collections.Generic;
using System;
using System.Windows;
using DevExpress.Xpf.Grid;
using IPoint.Entities;
using IPoint.Commons.Utils;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using IPoint.Commons.UI.BaseWindows;
using DevExpress.Data;
using IPoint.Commons.UI.Interfaces;
using BeldeVik.Properties;
using DevExpress.Xpf.Editors;
using IPoint.Commons.UI.Util;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Exceptions;
using IPoint.Server.BL;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Lógica de interacción para ParametroSelPopup.xaml
    /// </summary>
    public partial class ParametroSelPopup : Window
    {
        #region Constructores

        /// <summary>
        /// Private, so callers must use the constructor that takes the owner and the list.
        /// </summary>
        private ParametroSelPopup()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ParametroSelPopup(Window owner, List<Parametro> listParams)
        {
            this.InitializeComponent();
            // If setting the owner fails, the error is ignored and the dialog opens without an
            // owner.
            try { this.Owner = owner; }
            catch { }
            this.GrdParam.ItemsSource = listParams;
        }

        #endregion

        #region Propiedades

        public Parametro SelectedParam { get; set; }

        #endregion

        #region Methods

        #region Private Methods

        private void Accept()
        {
            // With nothing selected, the dialog stays open and DialogResult is not set.
            if (this.SelectedParam == null)
                return;

            this.DialogResult = true;
            this.Close();
        }

        #endregion

        #region Event Handlers

        private void TableView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                // A focused row that is not a Parametro gives null here, which disables accept.
                this.SelectedParam = this.GrdParam.GetFocusedRow() as Parametro;
                this.BtnAccept.IsEnabled = this.SelectedParam != null;
            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnAccept_Click(object sender, RoutedEventArgs e)
        {
            try { this.Accept(); }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TableView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DataViewBase view = this.GrdParam.View;
                // Returns null for a double-click on a header or empty area, so only a
                // double-click on a row accepts.
                FrameworkElement row = view.GetRowElementByMouseEventArgs(e);
                if (row != null)
                    this.Accept();
            }
            catch (Exception ex)
            {
                IPoint.Commons.Utils.ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #endregion
    }
}
