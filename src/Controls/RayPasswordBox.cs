using System;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalteNo.Controls
{
    /// <summary>
    /// Password Box.  For use instead of the default WPF Password Box.  This text box is able to
    /// insert / remove each character effectively and reliably.
    /// </summary>
    public class RayPasswordBox : TextBox
    {
        /// <summary>
        /// Set while this class writes the asterisks itself, so that text change is not taken as
        /// typing.
        /// </summary>
        bool m_UpdatingStr;

        public static readonly DependencyProperty SecurePassProp = DependencyProperty.Register("SecurePass", typeof(SecureString), typeof(RayPasswordBox), new PropertyMetadata(new SecureString()));
        public SecureString SecurePass { get { return (SecureString)GetValue(SecurePassProp); } set { SetValue(SecurePassProp, value); } }

        public RayPasswordBox()
        {
            m_UpdatingStr = false;
            // Each box gets its own SecureString; the metadata's default is one instance shared by
            // every box, and the edits below change it in place.
            SetCurrentValue(SecurePassProp, new SecureString());

            // c/c/p can be done to intranet sites, so for our purposes we'll disable it.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, NoOp));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, NoOp));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, NoOp));
            // Undo is blocked too, since reverting could insert several characters at once, which
            // OnTextChanged rejects.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, NoOp));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // An empty collapsed menu replaces the default Cut/Copy/Paste menu.
            ContextMenu = new ContextMenu();
            ContextMenu.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void NoOp(object sender, ExecutedRoutedEventArgs e) { e.Handled = true; }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // if we set the secure pass property we want to update the property
            if (e.Property == SecurePassProp)
            {
                // let us ignore the text change as desired
                m_UpdatingStr = true;
                // update the text to ******... let the user know they've typed something
                Text = new string('*', SecurePass.Length);
                // restart taking control of text changes
                m_UpdatingStr = false;
            }
        }

        /// <summary>
        /// Text only ever shows '*'. The real characters live in SecurePass, kept in step by offset
        /// from each change.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (!m_UpdatingStr)
            {
                // Apparently there can be multiple changes to the status in an event
                int l_NewCaretPos = 0;
                foreach (TextChange change in e.Changes)
                {
                    int removal = change.RemovedLength;
                    if (removal > 0)
                    {
                        // cut, delete or back space, remove the right amount of chars
                        for (int k = removal; k > 0; --k)
                        {
                            // Same offset each time because later characters shift down, e.g.
                            // removing 3 at offset 2 removes index 2 three times.
                            SecurePass.RemoveAt(change.Offset);
                            SetValue(SecurePassProp, SecurePass);
                        }
                        l_NewCaretPos = change.Offset;
                    }

                    int added = change.AddedLength;
                    if (added > 0)
                    {
                        // pasting isn't allowed, but we might want to type a Char - get that char
                        if (1 == added)
                        {
                            // Text still holds the typed character at this point because the
                            // asterisks are redrawn only after the loop.
                            char c = Text.Substring(change.Offset, change.AddedLength)[0];
                            SecurePass.InsertAt(change.Offset, c);
                            SetValue(SecurePassProp, SecurePass);
                            l_NewCaretPos = change.Offset + 1;
                        }
                        else
                        {   // more than 1 char has been added - we're no longer in typing mode
                            // Replacing a selection by typing arrives as a removal plus one added
                            // character and passes. An insert of two or more characters, such as
                            // dropped text, is left out of SecurePass, so the redraw below drops it.
                            l_NewCaretPos = change.Offset;
                        }
                    }
                }

                // hide what we've entered since we've taken care of the data elsewhere
                // if the type was the wrong char we'll handle blank chars in the converted function
                m_UpdatingStr = true;
                Text = new string('*', SecurePass.Length);
                m_UpdatingStr = false;
                // Redrawing Text moves the caret, so it is put back after the edit.
                Select(l_NewCaretPos, 0);
            }

            // base.OnTextChanged is never called, so the TextChanged event is not raised for this
            // control.
            e.Handled = true;
        }
    }
}
