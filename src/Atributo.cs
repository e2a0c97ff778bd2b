namespace BeldeVik
{
    // An attribute the bulk edit of CategoriasProductoWeb offers: a row column, or a web category column (Es_Web).
    public class Atributo
    {
        public string Nombre { get; set; }
        public string Nombre_A_Mostrar { get; set; }
        public bool Es_Web { get; set; }
        public string Nombre_web { get; set; }
    }
}
