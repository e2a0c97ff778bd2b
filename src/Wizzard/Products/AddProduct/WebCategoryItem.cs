/*
 * One set of web category settings: a name, an enabled flag, a security stock, two priorities and
 * a Cat value array.
 */
using System;

namespace BeldeVik.Wizzard.Products.AddProduct
{
    public class WebCategoryItem
    {
        public String Name { get; set; }
        public Boolean Enabled { get; set; }
        public int SecurityStock { get; set; }
        public int HomePriority  { get; set; }
        public int CategoryPriority { get; set; }
        public String[] Cat { get; set; }

        public WebCategoryItem( String name, bool enabled, int secStock , int catPriority, String[] values)
        { 
            Name = name;
            Enabled = enabled;
            SecurityStock = secStock;
            // HomePriority has no constructor parameter, so it always starts at 0 and changes only
            // through its setter.
            HomePriority = 0;
            CategoryPriority = catPriority;
            Cat = values;
        }
    }
}
