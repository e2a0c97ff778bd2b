/*
 * Shows commission recalculation rows in a grid. The constructor stores the optional recalculation
 * ID and loads at once. LoadData asks the facade for the rows of that ID and binds them as the
 * grid's items source.
 */
using DevExpress.Xpf.Carousel;
using IPoint.Common.BL.ParamObjects;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Controls;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Misc
{
    /// <summary>
    /// Interaction logic for RecalculoComision.xaml
    /// </summary>
    public partial class RecalculoComision: CasoUso
    {
        private long? idRecalculo; 
        public RecalculoComision(IIPointApp app, long? idRecalculo) : base(app)
        {
            InitializeComponent();
            this.idRecalculo = idRecalculo;
            // The ID is assigned before this call because LoadData passes it to the facade, and
            // the grid already exists after InitializeComponent.
            LoadData();
        }

        public void LoadData()
        {
            try
            {
                using (WaitCursor())
                {
                   List<RecalculoComisionSelectionData> data = Facade.GetRecalculoComisiones(idRecalculo, _QueryHelper);
                    GridDataRecalculoComisiones.ItemsSource = data;
                }
            }
            catch (Exception e)
            {
                // On failure the grid keeps whatever items source it had before.
                e.HandleException(this);
            }
        }     
    }    
}
