// Stand-in for the host's FormatDialogOperationResults: what the format dialog reports back.
namespace NationalInstruments.SystemDiagram.Design
{
    public class FormatDialogOperationResults
    {
        public FormatDialogOperationResults(bool changeBaseSystemImageRequested)
        {
            ChangeBaseSystemImageRequested = changeBaseSystemImageRequested;
        }

        /// <summary>Gets whether the user asked to change the base system image.</summary>
        public bool ChangeBaseSystemImageRequested { get; }
    }
}
