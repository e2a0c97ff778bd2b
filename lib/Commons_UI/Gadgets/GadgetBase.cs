/*
 * Gadget base class. CreateGadget parses the settings text into Settings and keeps the
 * GadgetUsuario. It then asks the subclass for its control and, only when one comes back, applies
 * the settings and runs a first refresh. Settings round-trip as newline-separated key=value lines.
 * GadgetExtensions reaches CreateGadget and EditGadgetSettings from an IGadget by casting to
 * GadgetBase, so every gadget used that way must derive from this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IPoint.Commons.Interfaces;
using IPoint.Commons.Utils;
using IPoint.Entities;

namespace IPoint.Gadgets
{
    /// <summary>Base of the gadgets: settings as key=value lines, the control it builds and its refresh.</summary>
    public abstract class GadgetBase : IGadget
    {
        /// <summary>
        /// By default, distinct subclasses get distinct ids from their full type names.
        /// </summary>
        public virtual string GadgetID => GetType().FullName;
        public abstract string GadgetName { get; }
        public virtual byte[] PreviewImage => null;
        public virtual Hashtable DefaultSettings => new Hashtable();
        public virtual List<string> RequiredPermissions => null;
        public virtual bool AllowRefresh => false;
        public virtual bool HasGadgetSettings => false;
        public virtual bool CanResize => true;

        /// <summary>The page that holds the gadget.</summary>
        public UIElement Container { get; set; }
        /// <summary>
        /// Replaced as a whole by CreateGadget, never merged.
        /// </summary>
        public Hashtable Settings { get; protected set; } = new Hashtable();
        public GadgetUsuario GadgetUsuario { get; private set; }
        public UserControl Control { get; private set; }

        public abstract void CreateFacade();
        protected abstract UserControl CreateControl(Panel container);

        public UserControl CreateGadget(string settings, Panel container, GadgetUsuario gadgetUsuario)
        {
            Settings = GetStringAsHashtable(settings);
            GadgetUsuario = gadgetUsuario;
            Control = CreateControl(container);
            // A null control skips the settings and the refresh, and Control stays null.
            if (Control == null) return null;
            SetControlSettings();
            RefreshGadget(true);
            return Control;
        }

        /// <summary>Shows the gadget's settings editor; true when they changed.</summary>
        public virtual bool EditGadgetSettings(WaitCursorHelper wait) => false;
        public virtual void SetControlSettings() { }
        public virtual void RefreshGadget(bool firstLoad) { }

        public string GetSettingsAsString() => GetHashtableAsString(Settings);

        /// <summary>
        /// Example: a table holding a→1 and b→2 gives "a=1\nb=2". Line order follows Hashtable
        /// enumeration, not insertion, and null gives "".
        /// </summary>
        public static string GetHashtableAsString(Hashtable settings)
            => settings == null ? "" : string.Join("\n", settings.Keys.Cast<object>().Select(k => k + "=" + settings[k]));

        public static Hashtable GetStringAsHashtable(string settings)
        {
            var h = new Hashtable();
            // Blank lines are dropped, and null text yields an empty table.
            foreach (string line in (settings ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = line.IndexOf('=');
                // Splits at the first '=', so "k=a=b" gives key "k" and value "a=b". A line with
                // no '=' or starting with '=' is skipped, a repeated key keeps its last value, and
                // every value comes back as a string.
                if (i > 0) h[line.Substring(0, i)] = line.Substring(i + 1);
            }
            return h;
        }
    }

    /// <summary>What the main window asks of a gadget typed by its interface.</summary>
    public static class GadgetExtensions
    {
        /// <summary>
        /// Throws InvalidCastException for an IGadget that is not a GadgetBase.
        /// </summary>
        public static UserControl CreateGadget(this IGadget gadget, string settings, Panel container, GadgetUsuario gadgetUsuario)
            => ((GadgetBase)gadget).CreateGadget(settings, container, gadgetUsuario);

        public static bool EditGadgetSettings(this IGadget gadget, WaitCursorHelper wait) => ((GadgetBase)gadget).EditGadgetSettings(wait);
    }
}
