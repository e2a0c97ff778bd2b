using System.Runtime.CompilerServices;

// The XAML names TipoItemCodigo in Commons; it is defined beside the entities that store it.
[assembly: TypeForwardedTo(typeof(IPoint.Commons.Utils.TipoItemCodigo))]
