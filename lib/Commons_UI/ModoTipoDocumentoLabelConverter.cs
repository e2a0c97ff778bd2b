using IPoint.Entities;

namespace IPoint.Commons.Utils
{
    public class ModoTipoDocumentoLabelConverter : EnumLabelConverter<ModoTipoDocumento> { }
}
