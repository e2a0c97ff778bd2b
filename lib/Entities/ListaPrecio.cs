namespace IPoint.Entities
{
    public partial class ListaPrecio
    {
        public long IDListaPrecio { get => ID; set => ID = value; }
        public Moneda Moneda { get => Ref<Moneda>(); set => Ref(value); }
    }
}
