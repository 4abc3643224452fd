// Stand-in for the host's message box: a console stand-in that prints the message and, when it asks a
// question, reads the answer (y/yes or n/no) from the console.
using System;

namespace NationalInstruments.Core
{
    public enum NIMessageBoxResult
    {
        None,
        OK,
        Yes,
        No,
    }

    public enum NIMessageBoxButton
    {
        OK,
        YesNo,
    }

    public enum NIMessageBoxImage
    {
        Information,
        Exclamation,
    }

    public class MessageBoxShowOptions
    {
        public string Caption { get; set; }

        public string MessageBoxText { get; set; }

        public NIMessageBoxImage Icon { get; set; }

        public NIMessageBoxButton Button { get; set; }

        public string YesButtonText { get; set; }

        public string NoButtonText { get; set; }
    }

    public class NIMessageBox
    {
        private readonly MessageBoxShowOptions _options;

        public NIMessageBox(MessageBoxShowOptions options)
        {
            _options = options;
        }

        public NIMessageBoxResult Show()
        {
            Console.WriteLine($"[message box] {_options.Caption}: {_options.MessageBoxText}");
            if (_options.Button != NIMessageBoxButton.YesNo)
            {
                return NIMessageBoxResult.OK;
            }
            Console.WriteLine($"[message box] {_options.YesButtonText ?? "Yes"} (y) / {_options.NoButtonText ?? "No"} (n)?");
            var answer = Console.ReadLine()?.Trim().ToLowerInvariant();
            Console.WriteLine($"[message box] answer: {answer}");
            return answer == "y" || answer == "yes" ? NIMessageBoxResult.Yes
                : answer == "n" || answer == "no" ? NIMessageBoxResult.No
                : NIMessageBoxResult.None;
        }

        public static NIMessageBoxResult Show(string message, string caption) =>
            Show(message, caption, NIMessageBoxButton.OK);

        public static NIMessageBoxResult Show(string message, string caption, NIMessageBoxButton button, System.Windows.MessageBoxImage image) =>
            Show(message, caption, button);

        /// <param name="owner">The window the message box is modal over.</param>
        public static NIMessageBoxResult Show(object owner, string message, string caption, NIMessageBoxButton button, System.Windows.MessageBoxImage image) =>
            Show(message, caption, button);

        private static NIMessageBoxResult Show(string message, string caption, NIMessageBoxButton button) =>
            new NIMessageBox(new MessageBoxShowOptions { Caption = caption, MessageBoxText = message, Button = button }).Show();
    }
}
