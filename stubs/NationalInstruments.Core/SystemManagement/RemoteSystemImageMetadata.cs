// Stand-in for the host's RemoteSystemImageMetadata: what an image filter is asked about.
namespace NationalInstruments.SystemManagement
{
    public class RemoteSystemImageMetadata
    {
        public string Identifier { get; set; }

        public RemoteSystemImageType ImageType { get; set; }

        public string Title { get; set; }

        public string Version { get; set; }

        public string Description { get; set; }
    }
}
