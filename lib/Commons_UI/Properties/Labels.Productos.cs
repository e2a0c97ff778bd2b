namespace IPoint.Commons.UI.Properties
{
    public static partial class Labels
    {
        public static string Selection_Edit => Get(nameof(Selection_Edit));
        public static string Selection_Ficha => Get(nameof(Selection_Ficha));
        public static string Selection_Clear => Get(nameof(Selection_Clear));
        public static string Selection_Remove => Get(nameof(Selection_Remove));
    }
}
