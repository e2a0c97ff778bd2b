namespace IPoint.Entities
{
    public partial class TarjetaCredito
    {
        /// <summary>The wholesale customer the card's sales are billed to, if any.</summary>
        public ClienteMayorista ClienteMayorista { get => Ref<ClienteMayorista>(); set => Ref(value); }
    }

    public partial class Impuesto
    {
        public long IDImpuesto { get => ID; set => ID = value; }
    }
}
