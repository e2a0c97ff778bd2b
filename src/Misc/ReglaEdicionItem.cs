/*
 * Models one node of a rule-editing tree. Each node has a code, a short display name, a tip, an
 * enabled flag and child nodes. GetItem builds such a tree recursively from ReglaPropiedad. The
 * two delegates let an editor react when an item's text is inserted into a TextEdit or when Tab is
 * pressed. The five-argument constructor makes them select the "<param>" placeholders, while the
 * other constructors default to no-ops that return false.
 */
using DevExpress.Xpf.Editors;
using IPoint.Commons.BL.Parser.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
namespace BeldeVik.Misc {

    public class ReglaEdicionItem {
        public delegate void ItemAdded(TextEdit txt, ReglaEdicionItem item, int index);
        public ItemAdded ItemAddedDelegate;

        public delegate bool TabPressed(TextEdit txt, ReglaEdicionItem item);
        public TabPressed TabPressedDelegate;

        public bool IsFirstLevel { get; set; }
        public string Tip { get; set; }
        public string Codigo { get; set; }
        public string Display { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// A new sorted list is built on each read, so changes to it do not affect Hijos, and a
        /// null Hijos yields an empty list.
        /// </summary>
        public List<ReglaEdicionItem> OrderedHijos {
            get {
                return (Hijos ?? new List<ReglaEdicionItem>()).OrderBy((x) => x.Display)
                                                              .ToList();
            }
        }
        public List<ReglaEdicionItem> Hijos { get; set; }
        public long? InternalItemID { get; set; }
        /// <summary>
        /// codigo must not be null, because LastIndexOf is called on it.
        /// </summary>
        public ReglaEdicionItem(string codigo, string tip, bool isEnabled, long? internalItemID = null) {
            Codigo = codigo;
            Display = codigo;
            // Display keeps the text after the last dot, so "Cliente.Nombre" becomes "Nombre". A
            // code of "." stays "." because the trimmed check skips the substring.
            int last = Display.LastIndexOf(".");
            if (last != -1 && codigo.Trim() != ".")
                Display = Display.Substring(last + 1);
            Tip = tip;
            IsEnabled = isEnabled;
            Hijos = new List<ReglaEdicionItem>();

            // No-op defaults let callers invoke both delegates without null checks.
            ItemAddedDelegate = (TextEdit txt, ReglaEdicionItem item, int index) => { };
            TabPressedDelegate = (TextEdit txt, ReglaEdicionItem item) => { return false; };

            InternalItemID = internalItemID;
        }
        public ReglaEdicionItem(string codigo, string tip, bool isEnabled, ItemAdded itemAdded, TabPressed tabPressed = null)
            : this(codigo, tip, isEnabled) {
            ItemAddedDelegate = itemAdded ?? ((TextEdit txt, ReglaEdicionItem item, int index) => { });
            TabPressedDelegate = tabPressed ?? ((TextEdit txt, ReglaEdicionItem item) => { return false; });
        }

        public ReglaEdicionItem(string codigo, string tip, bool isEnabled, string firstParam, string secondParam)
            : this(codigo, tip, isEnabled) {
            // For example, codigo "Fn" with "a" and "b" gives Codigo "Fn(<a>,<b>)", and with only
            // "a" it gives "Fn(<a>)". A second parameter without a first is ignored. The lambdas
            // below capture the bracketed values.
            if (firstParam != null) {
                firstParam = "<" + firstParam + ">";
                Codigo = Codigo + "(" + firstParam;
                if (secondParam != null) {
                    secondParam = "<" + secondParam + ">";
                    Codigo = Codigo + "," + secondParam + ")";
                } else
                    Codigo += ")";
            }
            // For example, with text "Fn(<a>,<b>)" inserted at index 0, it finds "Fn(" at 0 and
            // selects 3 characters from position 3, which is "<a>". The search starts at index, so
            // an earlier "Fn(" is skipped.
            ItemAddedDelegate = (TextEdit txt, ReglaEdicionItem item, int index) => {
                if (txt != null && firstParam != null) {
                    string finding = item.Display + "(";
                    int start = txt.Text.IndexOf(finding, index);
                    if (start != -1) {
                        if (!txt.IsFocused) {
                            txt.Focus();
                            txt.Select(0, 0);
                        }
                        txt.Select(start + finding.Length, firstParam.Length);
                    }
                }
            };
            // Only items with two parameters move on Tab. The search for "Fn(" starts at 0, not at
            // the caret. For example, with the caret at 4 inside "<a>", end is 7, so "<b>" at 7–10
            // is selected and true is returned. If the second placeholder is missing, end is -1
            // and the result is false.
            TabPressedDelegate = (TextEdit txt, ReglaEdicionItem item) => {
                if (txt != null && firstParam != null && secondParam != null) {
                    string finding = item.Display + "(";

                    // If "Display(" is absent, there is no placeholder to move to.
                    int found = txt.Text.IndexOf(finding);
                    if (found == -1)
                        return false;
                    int start = found + finding.Length;
                    int end = txt.Text.IndexOf(secondParam, start);
                    if (txt.CaretIndex >= start && (txt.CaretIndex <= end)) {
                        if (!txt.IsFocused) {
                            txt.Focus();
                            txt.Select(0, 0);
                        }
                        txt.Select(end, secondParam.Length);
                        return true;
                    } else
                        return false;
                } else
                    return false;
            };
        }



        /// <summary>
        /// Items built here use the three-argument constructor, so their delegates are no-ops and
        /// InternalItemID is null. A null Hijos on a property simply yields no children.
        /// </summary>
        public static ReglaEdicionItem GetItem(ReglaPropiedad prop) {
            ReglaEdicionItem item = new ReglaEdicionItem(prop.Codigo, prop.Tip, prop.IsEnabled);
            if (prop.Hijos != null) {
                foreach (ReglaPropiedad hijo in prop.Hijos)
                    item.Hijos.Add(GetItem(hijo));
            }
            return item;
        }
    }






}
