/*
 * Holds six nullable startup flags for a remote system, filled once at construction by reading
 * matching symbols from the system model content. A flag whose value cannot be read stays null,
 * which lets a bound view show it as undetermined. This class never writes the flags back to the
 * content; callers read the properties after the dialog closes.
 */
using NationalInstruments.Remote.SystemManagement;
using NationalInstruments.SourceModel;

namespace NationalInstruments.Remote.SystemDiagram.Design
{
    internal sealed class EditStartupSettingsViewModel
    {
        private readonly ISystemModelContent _discoveryController;

        public EditStartupSettingsViewModel(ISystemModelContent discoveryController)
        {
            _discoveryController = discoveryController;
            // Runs inside the constructor, so the properties already hold their values when the
            // dialog receives this view model.
            InitializeSettings();
        }

        public bool? ForceSafeMode { get; set; }

        public bool? EnableConsoleOut { get; set; }

        public bool? DisableRTStartupApp { get; set; }

        public bool? DisableFpgaStartupApp { get; set; }

        public bool? LabVIEWProjectAccess { get; set; }

        public bool? EnableEmbeddedUI { get; set; }

        /// <summary>
        /// Each TryGetValue is checked on its own, so one missing key leaves only its own property
        /// null. For example, if UserDirectedSafeMode cannot be read, ForceSafeMode stays null
        /// while the other five are still loaded.
        /// </summary>
        private void InitializeSettings()
        {
            // The symbol is UserDirectedSafeMode, but its value goes into ForceSafeMode.
            if (_discoveryController.TryGetValue(RemoteSystemControllerSymbols.UserDirectedSafeMode, out bool forceSafeMode))
            {
                ForceSafeMode = forceSafeMode;
            }

            if (_discoveryController.TryGetValue(RemoteSystemControllerSymbols.EnableConsoleOut, out bool enableConsoleOut))
            {
                EnableConsoleOut = enableConsoleOut;
            }

            if (_discoveryController.TryGetValue(RemoteSystemControllerSymbols.DisableRTStartupApp, out bool disableRTStartupApp))
            {
                DisableRTStartupApp = disableRTStartupApp;
            }

            if (_discoveryController.TryGetValue(RemoteSystemControllerSymbols.DisableFpgaStartupApp, out bool disableFpgaStartupApp))
            {
                DisableFpgaStartupApp = disableFpgaStartupApp;
            }

            if (_discoveryController.TryGetValue(RemoteSystemControllerSymbols.LabVIEWProjectAccess, out bool labVIEWProjectAccess))
            {
                LabVIEWProjectAccess = labVIEWProjectAccess;
            }

            if (_discoveryController.TryGetValue(RemoteSystemControllerSymbols.EnableEmbeddedUI, out bool enableEmbeddedUI))
            {
                EnableEmbeddedUI = enableEmbeddedUI;
            }
        }
    }
}
