// Stand-in for the host's MultistageDialogOperation: the state a remote-system dialog ended in, with attached results.
using NationalInstruments.Core;

namespace NationalInstruments.SystemDiagram.Design
{
    public class MultistageDialogOperation : ServiceAggregator
    {
        public MultistageDialogOperation(MultistageDialogState state)
        {
            State = state;
        }

        /// <summary>Gets the state of the dialog's operation.</summary>
        public MultistageDialogState State { get; }
    }
}
