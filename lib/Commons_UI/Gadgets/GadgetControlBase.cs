using System.Windows.Controls;

namespace IPoint.Gadgets
{
    /// <summary>A gadget's control that wants to know when its panel closes.</summary>
    public abstract class GadgetControlBase : UserControl
    {
        public virtual void OnClosed() { }
    }
}
