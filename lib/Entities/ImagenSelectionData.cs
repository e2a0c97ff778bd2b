namespace IPoint.Entities
{
    /// <summary>A picture of the image library as the pickers return it.</summary>
    public partial class ImagenSelectionData : EntitySelectionData<Imagen>
    {
        public byte[] Img { get; set; }
        public byte[] Thumbnail { get; set; }
    }
}
