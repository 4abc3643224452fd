// Stand-in for the host's JobOptions: how a job runs on a minion.
namespace NationalInstruments.SystemsManagement
{
    public class JobOptions
    {
        /// <summary>Gets or sets the timeout in seconds.</summary>
        public int Timeout { get; set; }

        public bool UseQueue { get; set; }

        public RefreshableMinionProperties RefreshProperties { get; set; }
    }
}
