namespace IPoint.Entities
{
    public partial class VariableNegocioSelectionData
    {
        /// <summary>The value in force today (null when none is valid yet).</summary>
        public object ActualValue { get; set; }
        /// <summary>The value with the latest start date.</summary>
        public object LastValue { get; set; }
    }
}
