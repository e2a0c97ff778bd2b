/*
 * Modal picker for a management unit, shown as a tree whose roots are the level-1 units. The
 * constructor loads every unit along with related structure data and keeps only Nivel 1 in
 * ListUnidades. ShowPopup clears Selected, shows the window and reports whether a unit was chosen.
 * Double-clicking or pressing the button sets Selected from the tree and closes the window. On
 * load, the first tree item is preselected.
 */
using IPoint.Common.BL;
using IPoint.Common.BL.Utils;
using IPoint.Commons;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace BeldeVik.Busquedas
{
    /// <summary>
    /// Interaction logic for UnidadGestionSelection.xaml
    /// </summary>
    public partial class UnidadGestionSelection : CasoUso, INotifyPropertyChanged
    {
        private List<UnidadGestion> _listUnidades;

        public UnidadGestionSelection(IIPointApp app, QueryHelper qHelp)
            : base(app)
        {
            if (!(Facade is ServerFacade)) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

            InitializeComponent();

            // The lambda paths name the related EstructurasUnidadesGestion data to load along with
            // each unit.
            var lista = Facade.GetAllObject<UnidadGestion>(qHelp,true,
                                                                     x => x.EstructurasUnidadesGestion[0].Categoria.Valores,
                                                                     x => x.EstructurasUnidadesGestion[0].ValorDefecto,
                                                                     x => x.EstructurasUnidadesGestion[0].Valores);
            // Only Nivel 1 units are kept; units at any other level do not appear in the list.
            ListUnidades = (from x in lista
                            where x.Nivel == 1
                            select x).ToList();
        }

        public List<UnidadGestion> ListUnidades
        {
            get { return _listUnidades; }
            set
            {
                _listUnidades = value;
                // Raising PropertyChanged makes bindings pick up a list that has been replaced.
                RaisePropertyChanged(this, x => x.ListUnidades);
            }
        }

        public UnidadGestion Selected { get; set; }
        public override bool ShowPopup(Window owner, WaitCursorHelper waitCursor)
        {
            // Selected is reset so a choice from an earlier showing is not reported. The base
            // return value is ignored, and the result is true only if a handler set Selected
            // before closing.
            Selected = null;
            base.ShowPopup(owner, waitCursor);
            return (Selected != null);
        }

        
        private void TreeUnidades_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = this.WaitCursor())
                {
                    // If nothing is selected in the tree, Selected stays null and the window
                    // remains open.
                    Selected = (UnidadGestion)TreeUnidades.SelectedItem;
                    if (Selected != null) Close(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        private void BtnSeleccionar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reuses the double-click logic with null event args, which that handler never
                // reads.
                TreeUnidades_MouseDoubleClick(sender, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TreeUnidades_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewItem itm;
                // Returns null if the first container has not been generated yet, in which case
                // nothing is preselected.
                itm = (TreeViewItem)TreeUnidades.ItemContainerGenerator.ContainerFromIndex(0);
                if (itm != null) itm.IsSelected = true;
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return this.ContentTitle; }
        }



    }
}
