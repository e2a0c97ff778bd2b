/*
 * Wizard step that holds a product's short and full descriptions. Every text change in either box
 * is copied into the matching property, so the host can read Description and FullDescription
 * directly. Valid is set true at construction, so the step does not require any text.
 */
using IPoint.Entities;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BeldeVik.Wizzard.Products.AddProduct
{
    /// <summary>
    /// Lógica de interacción para AddProductDescripciones.xaml
    /// </summary>
    public partial class AddProductDescripciones : UserControl, IWizzard
    {
        public AddProductDescripciones()
        {
            InitializeComponent();
            this.Valid = true;
        }

        public EventHandler<EventArgs> RequiredComplete { get; set; }
        public EventHandler<EventArgs> RequiredIncomplete { get; set; }


        public bool Valid { get; set; }

        private string title = "Descripciones";

        /// <summary>
        /// Defaults to "Descripciones", and the host may replace it.
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        /// <summary>
        /// Both properties stay null until the user first edits the matching text box.
        /// </summary>
        public string Description { get; set; }
        public string FullDescription { get; set; }

        private void DescriptionChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            Description = txtBoxDescription.Text;
        }

        private void FullDescriptionChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            FullDescription = txtBoxFullDescription.Text;
        }

        public bool Skippable { get; set; }
    }
}
