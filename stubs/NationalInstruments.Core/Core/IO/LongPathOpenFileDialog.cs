// Stand-in for the host's LongPathOpenFileDialog: a console file picker. It prints the filter and
// reads the chosen path from standard input; an empty line or the end of input cancels.
using System;

namespace NationalInstruments.Core.IO
{
    public class LongPathOpenFileDialog
    {
        public string Filter { get; set; }

        public bool Multiselect { get; set; }

        public string FileName { get; private set; }

        /// <summary>Asks for a path; true when one was given.</summary>
        public bool? ShowDialog(object owner)
        {
            Console.WriteLine($"[open file dialog] {Filter} - path:");
            var path = Console.ReadLine()?.Trim();
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            Console.WriteLine("[open file dialog] chose " + path);
            FileName = path;
            return true;
        }
    }
}
