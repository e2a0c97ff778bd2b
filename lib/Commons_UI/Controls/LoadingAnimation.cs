using System.Windows;
using System.Windows.Controls;

namespace IPoint.Commons.UI.Controls
{
    /// <summary>A running progress bar laid over a panel while its data loads.</summary>
    public class LoadingAnimation : ProgressBar
    {
        public LoadingAnimation()
        {
            IsIndeterminate = true;
            Width = 200; Height = 16;
            HorizontalAlignment = HorizontalAlignment.Center; VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRowSpan(this, 99); Grid.SetColumnSpan(this, 99);
        }
    }
}
