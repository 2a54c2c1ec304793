/*
 * Pairs a text box with a popup list of suggestions that are inserted at the caret. Key-up in the
 * text box alternates between two actions: if the list is hidden it opens the popup at the caret,
 * and otherwise it hides the list and clears _typed. Backspace is handled apart from that cycle.
 * It trims _typed and closes the popup when the character now before the caret is a period. Inside
 * the list, Return inserts the selected item at the caret and hands focus back to the text box,
 * and Escape only closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NationalInstruments.CompactRio.FunctionalSafety.FiniteStateMachine.Editor.View
{
    [ExcludeFromCodeCoverage]
    public partial class AutoCompleteTextBox
    {
        /// <summary>
        /// Registered with an empty-string default and BindsTwoWayByDefault, so a binding that
        /// gives no Mode also writes changes back to its source.
        /// </summary>
        public static readonly DependencyProperty TextBoxTextProperty =
            DependencyProperty.Register("TextBoxText",
                                        typeof(String),
                                        typeof(AutoCompleteTextBox),
                                        new FrameworkPropertyMetadata(String.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public String TextBoxText
        {
            get { return (String)GetValue(TextBoxTextProperty); }
            set { SetValue(TextBoxTextProperty, value); }
        }

        /// <summary>
        /// Defaults to false when nothing sets it.
        /// </summary>
        public static readonly DependencyProperty AcceptsReturnProperty =
            DependencyProperty.Register("AcceptsReturn",
                                        typeof(Boolean),
                                        typeof(AutoCompleteTextBox),
                                        new PropertyMetadata(false));
        public Boolean AcceptsReturn
        {
            get { return (Boolean)GetValue(AcceptsReturnProperty); }
            set { SetValue(AcceptsReturnProperty, value); }
        }

        /// <summary>
        /// Only shortened on Backspace and reset when the list is hidden; nothing in this class appends to
        /// it.
        /// </summary>
        private String _typed = string.Empty;

        public AutoCompleteTextBox()
        {
            InitializeComponent();

            // The suggestions are a fixed list of eight strings, assigned once. A plain List
            // raises no change notifications, so later edits to it would not reach the list box.
            var source = new List<string> { "DO0", "DO1", "DO2", "DO3", "Blue Light", "Red Light", "Yellow Light", "Purple Light" };
            AutoCompleteListBox.ItemsSource = source;
        }

        private void AutoCompleteListBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // The popup is closed before the sender check, so Return always dismisses it even
                // when nothing gets inserted.
                case Key.Return:
                    AutoCompletePopup.IsOpen = false;
                    var listBox = sender as ListBox;
                    if (listBox == null) return;
                    // Assumes an item is selected; ShowSuggestionsPopup selects index 0 when the popup
                    // opens, so Return normally has one.
                    var insertText = listBox.SelectedItem.ToString();
                    // The caret index is read before Text is replaced so the caret can be restored
                    // after the insert. Example: text "ab", caret 2, selection "DO1" gives "abDO1"
                    // with the caret at 5.
                    var currentIndex = TextBox.CaretIndex;
                    TextBox.Text = TextBox.Text.Insert(currentIndex, insertText);
                    TextBox.CaretIndex = currentIndex + insertText.Length;
                    // Focus goes back to the text box so the next keystroke lands there and not in
                    // the list.
                    TextBox.Focus();
                    break;
                case Key.Escape:
                    AutoCompletePopup.IsOpen = false;
                    break;
            }
        }

        private void TextBox_OnKeyUp(object sender, KeyEventArgs e)
        {
            // lastChar is the single character just before the caret, or empty when the caret is
            // at the start. Example: text "a.", caret 2 gives ".".
            var index = TextBox.SelectionStart;
            var lastChar = String.Empty;
            if (index > 0)
                lastChar = TextBox.Text.Substring(index - 1, 1);

            var textBox = sender as TextBox;
            // Key-up fires after the deletion, so lastChar is the character now left before the
            // caret. Backspace returns early and never reaches the visibility toggle below.
            if (e.Key == Key.Back)
            {
                if (_typed.Length > 0)
                    _typed = _typed.Substring(0, _typed.Length - 1);

                if (lastChar == ".")
                    AutoCompletePopup.IsOpen = false;
                return;
            }
            // The popup itself stays open in the else branch; only the list inside it is hidden.
            if (AutoCompleteListBox.Visibility == Visibility.Hidden)
            {
                // The rectangle at the caret character's edge becomes the popup's placement
                // rectangle, so the list appears beside the caret.
                if (PopulateListBox())
                    ShowSuggestionsPopup(textBox.GetRectFromCharacterIndex(textBox.CaretIndex, true));
            }
            else
            {
                AutoCompleteListBox.Visibility = Visibility.Hidden;
                _typed = string.Empty;
            }
        }

        /// <summary>
        /// Because this returns true, the popup opens on every key-up that finds the list hidden.
        /// </summary>
        private bool PopulateListBox()
        {
            return true;
        }

        private void ShowSuggestionsPopup(Rect placementRect)
        {
            // Target and rectangle are set before IsOpen so the popup is positioned at the caret
            // when it opens.
            AutoCompletePopup.PlacementTarget = TextBox;
            AutoCompletePopup.PlacementRectangle = placementRect;
            AutoCompletePopup.IsOpen = true;
            // The list may have been hidden by an earlier key, so it is shown again with the popup.
            AutoCompleteListBox.Visibility = Visibility.Visible;
            AutoCompleteListBox.SelectedIndex = 0;
        }
    }
}
