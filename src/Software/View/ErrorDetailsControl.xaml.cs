/*
 * Exposes a header string and an exception as dependency properties so XAML can bind them; the
 * constructor loads the control's markup through InitializeComponent.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// Interaction logic for ErrorDetailsControl.xaml
    /// </summary>
    internal partial class ErrorDetailsControl : Control
    {
        public ErrorDetailsControl()
        {
            InitializeComponent();
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public Exception Exception
        {
            get { return (Exception)GetValue(ExceptionProperty); }
            set { SetValue(ExceptionProperty, value); }
        }

        /// <summary>
        /// Header defaults to an empty string, so an unset header reads as empty rather than null.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(ErrorDetailsControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Exception defaults to null, and no change callback is registered, so setting it runs no
        /// code in this class.
        /// </summary>
        public static readonly DependencyProperty ExceptionProperty =
            DependencyProperty.Register("Exception", typeof(Exception), typeof(ErrorDetailsControl), new PropertyMetadata(null));
    }
}
