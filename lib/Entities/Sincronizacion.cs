namespace IPoint.Entities
{
    public partial class ConsultaSQL
    {
        /// <summary>The fixed number of a query the program itself opens.</summary>
        public long? IDInterno { get => Fk(); set => Fk(value); }
    }
}
