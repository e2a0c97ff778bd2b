namespace IPoint.Commons.Properties
{
    public static partial class Messages
    {
        public static string DeleteCategoriaWithChildren => Get(nameof(DeleteCategoriaWithChildren));
        public static string DeleteValorWithChildren => Get(nameof(DeleteValorWithChildren));
    }
}
