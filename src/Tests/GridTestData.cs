/*
 * Plain row type with three string columns, filled by GridTest as sample grid data.
 */
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace BeldeVik.Tests
{
    public class GridTestData
    {
        public string Column1 { get; set; }
        public string Column2 { get; set; }
        public string Column3 { get; set; }
    }
}
