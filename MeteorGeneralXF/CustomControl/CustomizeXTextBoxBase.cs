/*
 * Extends the Xamarin.Forms Entry with an optional character limit and a focus hook. The hidden
 * Text setter ignores over-long values. The TextChanged handler rolls typed input back to the
 * previous text. Setting MaxLength trims the current text.
 */
using Xamarin.Forms;
using MeteorLibraryPL.Public;

namespace MeteorGeneralXF.CustomControl
{
    /// <summary>
    /// This class implement the common methods used by any textboxes
    /// </summary>
    public class CustomizeXTextBoxBase : Entry
    {
        private bool blnSelectAllWhenFocus;
        /// <summary>
        /// Zero or less means no limit.
        /// </summary>
        private int intMaxLength;

        public CustomizeXTextBoxBase() : base()
        {
            Focused += CustomizeXTextBoxBase_Focused;
            Unfocused += CustomizeXTextBoxBase_Unfocused;
            TextChanged += CustomizeXTextBoxBase_TextChanged;
        }

        /// <summary>
        /// Limit the number of input chars
        /// </summary>
        public new string Text
        {
            // Hides Entry.Text, so this check applies only when the text is set through this type;
            // the TextChanged handler covers changes made any other way.
            get { return base.Text; }
            set
            {
                // Values over the limit are ignored and the current text stays; null always
                // passes.
                if(intMaxLength <= 0 || value == null || value.Length <= intMaxLength)
                {
                    base.Text = value;
                }
            }
        }

        private void CustomizeXTextBoxBase_Unfocused(object sender, FocusEventArgs e)
        {
            
        }

        private void CustomizeXTextBoxBase_Focused(object sender, FocusEventArgs e)
        {
        }

        private void CustomizeXTextBoxBase_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Input that exceeds the limit is rolled back to the previous text; with MaxLength 3,
            // typing "abc" into "abcd" returns it to "abc".
            if(intMaxLength > 0 && e.NewTextValue != null && e.NewTextValue.Length > intMaxLength)
            {
                Text = e.OldTextValue;
            }
        }

        /// <summary>
        /// Invoke all the extra action when focus
        /// </summary>
        /// <returns></returns>
        public new bool Focus()
        {
            // Runs the library's extra focus action before handing focus to the Entry.
            ModLibPublic.SubFocusExtraAction(this);
            return base.Focus();
        }

        public int MaxLength
        {
            get { return intMaxLength; }
            set
            {
                intMaxLength = value;
                //apply when the value is not empty
                if(value > 0 && Text != null && Text.Length > value)
                {
                    // Trims existing text to the new limit; for example, "abcdefg" with MaxLength
                    // 5 becomes "abcde".
                    Text = Text.Substring(0, value);
                }
            }
        }

        public bool SelectAllWhenFocus
        {
            get { return blnSelectAllWhenFocus; }
            set { blnSelectAllWhenFocus = value; }
        }

        public void SubInvokeFocusNext()
        {
            // Does nothing unless the parent implements InterTextBox; in that case the parent is
            // asked to move focus on.
            if(Parent is MeteorLibraryPL.Interface.InterTextBox)
            {
                (Parent as CustomizeXTextBox).SubOnFocusNext();
            }
        }

    }
}
