// Stand-in for the host's SetPasswordDialogOptions: how the set-password dialog opens.
namespace NationalInstruments.SystemDiagram.Design
{
    public class SetPasswordDialogOptions
    {
        /// <summary>Gets or sets whether the dialog asks for the old password.</summary>
        public bool IncludeOldPassword { get; set; }
    }
}
