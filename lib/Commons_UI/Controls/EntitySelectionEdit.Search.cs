/*
 * Adds type-ahead search to EntitySelectionEdit. The first handler added to SearchMatchingEntities
 * creates a popup list and hooks TextChanged. When the focused box holds trimmed text of three or
 * more characters, that text is sent to the handlers asynchronously, and the results drop down
 * only if the text has not changed meanwhile. A double-click, or Enter on a row, makes that row
 * the EditValue.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using IPoint.Commons.Utils;

namespace IPoint.Commons.UI.Controls
{
    public delegate Task<object> SearchMatchingEntitiesHandler(string searchText);

    public partial class EntitySelectionEdit
    {
        Popup _matches;
        ListBox _matchList;
        string _lastSearch;

        /// <summary>While typing (3+ characters), the screen returns the matching entities; they drop down to be picked.</summary>
        public event SearchMatchingEntitiesHandler SearchMatchingEntities
        {
            // The popup and the TextChanged hook are created only when no handler is present, so a
            // single subscription set builds them once.
            add { if (_searchMatching == null) HookMatching(); _searchMatching += value; }
            remove { _searchMatching -= value; }
        }
        SearchMatchingEntitiesHandler _searchMatching;

        void HookMatching()
        {
            _matchList = new ListBox { MaxHeight = 250, MinWidth = 200 };
            _matches = new Popup { Child = _matchList, PlacementTarget = this, StaysOpen = false };
            _matchList.MouseDoubleClick += (s, e) => PickMatch();
            _matchList.KeyDown += (s, e) => { if (e.Key == System.Windows.Input.Key.Enter) PickMatch(); };
            TextBox.TextChanged += async (s, e) =>
            {
                string text = Text?.Trim();
                // _lastSearch stops repeat queries; e.g. after "abc" is searched, typing a
                // trailing space trims back to "abc" and nothing is called.
                if (!TextBox.IsKeyboardFocused || IsReadOnly || _searchMatching == null || text == null || text.Length < 3 || text == _lastSearch) return;
                _lastSearch = text;
                try
                {
                    // With several handlers attached, invoking the multicast delegate returns only
                    // the last handler's task.
                    var res = await _searchMatching(text);
                    // If the user typed "abcd" while the "abc" query was pending, the "abc"
                    // results are dropped.
                    if (text != Text?.Trim()) return; // typing went on
                    // A result that is not IEnumerable sets ItemsSource to null, and the popup
                    // stays closed because the list then has no items.
                    _matchList.ItemsSource = res as IEnumerable;
                    _matches.IsOpen = _matchList.HasItems;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex, this);
                }
            };
        }

        void PickMatch()
        {
            if (_matchList.SelectedItem == null) return;
            _matches.IsOpen = false;
            // The popup closes first; setting EditValue then runs OnEditValueChanged and may raise
            // EntityChanged.
            EditValue = _matchList.SelectedItem;
        }
    }
}
