namespace NationalInstruments.Restricted.Remote.Resources
{
    /// <summary>A strongly-typed resource class, for looking up the messages of the remote system error checkers.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RemoteSystemCompilerErrors {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal RemoteSystemCompilerErrors() {
        }
        
        /// <summary>Returns the cached ResourceManager instance used by this class.</summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NationalInstruments.Restricted.Remote.Resources.RemoteSystemCompilerErrors", typeof(RemoteSystemCompilerErrors).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
    }
}
