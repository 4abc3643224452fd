/*
 * Offers a custom-install choice with no associated image (null base argument), a localized title,
 * and a localized description returned in place of the base one.
 */
using System;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal sealed class CustomInstallationChoice : SystemImageChoice
    {
        public CustomInstallationChoice() : base(null, LocalizedStrings.CustomInstall_Title)
        {
            
        }

        public override String Description
        {
            get { return LocalizedStrings.CustomInstall_Description; }
        }
    }
}
