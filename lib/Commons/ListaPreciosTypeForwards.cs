using System.Runtime.CompilerServices;

// The price list editor's XAML finds these enums in IPoint.Commons.Utils of this assembly; they live in Entities.
[assembly: TypeForwardedTo(typeof(IPoint.Commons.Utils.TipoListaPrecios))]
[assembly: TypeForwardedTo(typeof(IPoint.Commons.Utils.TipoPreciosLista))]
[assembly: TypeForwardedTo(typeof(IPoint.Commons.Utils.TipoRedondeo))]
