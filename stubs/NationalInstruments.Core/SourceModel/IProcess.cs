// Stand-in for the host's IProcess: model content that is a process (a piece of hardware and its parts).
using System.Collections.Generic;

namespace NationalInstruments.SourceModel
{
    public interface IProcess : ISystemModelContent
    {
        /// <summary>Gets this process and every process under it.</summary>
        IEnumerable<IProcess> SelfAndDescendantProcesses { get; }
    }
}
