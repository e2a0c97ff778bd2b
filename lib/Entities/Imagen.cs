namespace IPoint.Entities
{
    public partial class Imagen
    {
        public long IDImagen { get => ID; set => ID = value; }
        /// <summary>The picture's bytes (stored as Image).</summary>
        public byte[] Img { get => Image; set => Image = value; }
        public byte[] Thumbnail { get; set; }
    }
}
