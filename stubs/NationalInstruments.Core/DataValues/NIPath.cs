// Stand-in for the host's NIPath: a file path, absolute or relative, split into its components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NationalInstruments.DataValues
{
    public enum NIPathType
    {
        Relative,
        Absolute,
    }

    public class NIPath
    {
        private readonly string _path;

        private NIPath(string path)
        {
            _path = path ?? string.Empty;
        }

        public static NIPath FromCurrentPlatformPath(string path) => new NIPath(path);

        public static NIPath FromWindowsPath(string path) => new NIPath(path);

        public static NIPath FromLinuxPath(string path) => new NIPath(path);

        public NIPathType PathType => Path.IsPathRooted(_path) ? NIPathType.Absolute : NIPathType.Relative;

        /// <summary>Gets the folders and file name of the path.</summary>
        public IEnumerable<string> Components => _path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>Gets whether this is the empty path.</summary>
        public bool IsDefaultValue() => !Components.Any();

        public string ToCurrentPlatformPath() => _path;

        public override string ToString() => _path;
    }
}
