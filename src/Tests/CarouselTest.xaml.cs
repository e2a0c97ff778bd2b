/*
 * Test window that is its own DataContext, so XAML bindings can reach the Imagenes list; its
 * button reads the carousel's visible item count and attractor point index.
 */
using System.Collections.Generic;
using IPoint.Entities;
using DevExpress.Xpf.Carousel;
using System.Windows;

namespace BeldeVik.Tests
{
    public partial class CarouselTest : Window
    {

        public List<Imagen> Imagenes { get; set; }

        public CarouselTest()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            int count = carouselItemsControl.Carousel.VisibleItemCount;
            int index = carouselItemsControl.Carousel.AttractorPointIndex;
        }
    }
}
