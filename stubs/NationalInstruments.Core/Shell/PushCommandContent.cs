// Stand-in for the host's PushCommandContent: a provider that adds commands to the host's panes.
namespace NationalInstruments.Shell
{
    public abstract class PushCommandContent
    {
        /// <summary>Adds the provider's content for the application.</summary>
        public virtual void CreateApplicationContent(ICommandPresentationContext context)
        {
        }
    }
}
