/*
 * Opens a window for a structure's category values. It first marks each of the structure's own
 * values as selected. It then lists the category values that are not inherited in one control and
 * the inherited ones in another, and closes with a true result on accept.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.Exceptions;
using IPoint.Commons.UI.BaseWindows;
using IPoint.Commons.UI.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;
using IPoint.Server.BL;

namespace BeldeVik.Misc
{
	public partial class MtoValoresEstructura : CasoUso
	{
		public MtoValoresEstructura(IIPointApp app, EstructuraUnidadGestion estructura) : base(app)
		{
			// The facade must be a ServerFacade; any other facade fails here, before the window is
			// built.
			if (!(Facade is ServerFacade)) throw new ErrorDeProgramacionException("Facade debe ser ServerFacade");

			InitializeComponent();

			foreach (var val in estructura.Valores)
			{
				val.Selected = true;
			}

			var valores = new ObservableCollection<ValorCategoria>();
			estructura.Categoria.Valores.ToList().ForEach(x => valores.Add(x));


			// Inherited values are filtered out of this list because ValoresHeredados shows them
			// on their own.
			Valores.ItemsSource = valores.Where(x => !estructura.ValoresHeredados.Contains(x));
			ValoresHeredados.ItemsSource = estructura.ValoresHeredados;
			

		}
	
		private void Accept_Click(object sender, RoutedEventArgs e)
		{
			try
			{
                using (WaitCursorHelper wait = WaitCursor())
                {
                    CasoResult = true;
                    Close(wait);
                }

			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		public override FrameworkElement ContentTitleElement => null;
	}


}
