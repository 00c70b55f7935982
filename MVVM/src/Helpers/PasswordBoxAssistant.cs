/*
 * Attached properties that tie a PasswordBox's password to a binding in both directions. A change
 * of BoundPassword from the view model is copied into the box, and each edit in the box is written
 * to BoundPassword. The private UpdatingPassword flag marks that second path, so the value is not
 * copied straight back into the box.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace Helpers
{
    /// <summary>
    /// Lets a PasswordBox bind its password (BoundPassword) to a view model.
    /// </summary>
    public static class PasswordBoxAssistant
    {
        /// <summary>
        /// The default is empty text, and the box's PasswordChanged handler is attached only once
        /// this value first changes.
        /// </summary>
        public static readonly DependencyProperty BoundPasswordProperty = DependencyProperty.RegisterAttached(
            "BoundPassword", typeof(string), typeof(PasswordBoxAssistant), new FrameworkPropertyMetadata(string.Empty, OnBoundPasswordChanged));

        private static readonly DependencyProperty UpdatingPasswordProperty = DependencyProperty.RegisterAttached(
            "UpdatingPassword", typeof(bool), typeof(PasswordBoxAssistant), new PropertyMetadata(false));

        public static string GetBoundPassword(DependencyObject d)
        {
            return (string)d.GetValue(BoundPasswordProperty);
        }

        public static void SetBoundPassword(DependencyObject d, string value)
        {
            d.SetValue(BoundPasswordProperty, value);
        }

        /// <summary>
        /// True for 32 hex digits, the form in which passwords are stored.
        /// </summary>
        public static bool IsMD5(string input)
        {
            return !string.IsNullOrEmpty(input) && Regex.IsMatch(input, "^[0-9a-fA-F]{32}$");
        }

        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as PasswordBox;
            if (box == null)
                return;
            // Unhooking before setting Password keeps that set from running PasswordChanged and
            // writing the value back. Removing first also stops the handler from being attached
            // twice.
            box.PasswordChanged -= PasswordChanged;
            if (!(bool)box.GetValue(UpdatingPasswordProperty))
                box.Password = (string)e.NewValue;
            box.PasswordChanged += PasswordChanged;
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            // The flag is on only during the write, so OnBoundPasswordChanged leaves the box as
            // the user typed it.
            box.SetValue(UpdatingPasswordProperty, true);
            SetBoundPassword(box, box.Password);
            box.SetValue(UpdatingPasswordProperty, false);
        }
    }
}
