namespace IPoint.Gadgets
{
    /// <summary>A page that holds gadgets.</summary>
    public interface IGadgetWindow
    {
        int NumeroGadgetWindow { get; }
    }
}
