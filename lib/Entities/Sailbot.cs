namespace IPoint.Entities.PresentationModelDefinitions.Sailbot
{
    /// <summary>A WhatsApp message template (HSM) approved on the messaging service.</summary>
    public partial class HsmTemplate
    {
        public string Nombre { get; set; }
        public string Texto { get; set; }
        public override string ToString() => Nombre;
    }
}
