using IPoint.Commons.UI.Interfaces;

namespace IPoint.Commons.UI.BaseWindows
{
    // The non-generic name of MtoBasico<T>, by which views write <bw:MtoBasico.Resources>.
    public abstract class MtoBasico : CasoUso
    {
        protected MtoBasico(IIPointApp app) : base(app) { }
    }
}
