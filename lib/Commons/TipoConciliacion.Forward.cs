using System.Runtime.CompilerServices;

// The XAML names TipoConciliacion in Commons; it is defined beside the entity that stores it.
[assembly: TypeForwardedTo(typeof(IPoint.Commons.Utils.TipoConciliacion))]
