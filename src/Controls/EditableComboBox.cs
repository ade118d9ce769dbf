/*
 * Attached MaxLength property that limits how many characters can be typed into an editable
 * ComboBox. On a ComboBox it waits for Loaded, finds the template's PART_EditableTextBox and
 * copies the value onto its MaxLength; on any other object it does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using GalteNo.Helpers;

namespace GalteNo.Controls
{
    public class EditableComboBox
    {
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.RegisterAttached(
                "MaxLength",
                typeof(int),
                typeof(EditableComboBox),
                new UIPropertyMetadata(OnMaxLengthChanged));

        public static int GetMaxLength(DependencyObject obj)
        {
            return (int)obj.GetValue(MaxLengthProperty);
        }

        public static void SetMaxLength(DependencyObject obj, int value)
        {
            obj.SetValue(MaxLengthProperty, value);
        }

        private static void OnMaxLengthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var comboBox = obj as ComboBox;
            if (comboBox == null)
            {
                return;
            }

            // The template text box exists only after loading; each change adds one more handler,
            // and they run in order, so the newest value lands last.
            comboBox.Loaded +=
                (s, e) =>
                {
                    TextBox textBox = WpfUtils.FindChild<TextBox>(comboBox, "PART_EditableTextBox");
                    if (textBox == null)
                    {
                        return;
                    }

                    textBox.SetValue(TextBox.MaxLengthProperty, args.NewValue);
                };
        }
    }
}
