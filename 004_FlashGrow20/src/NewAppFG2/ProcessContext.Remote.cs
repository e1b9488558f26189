using System.Configuration;
using NewAppFG2.RemoteController;

namespace NewAppFG2
{
    /// <summary>
    /// Remote control of the count: while a user who may be controlled remotely (ModeRemote) is
    /// logged in, commands received on App.config's commandPort drive the count screen.
    /// </summary>
    public partial class ProcessContext
    {
        UDPCommandListener commandListener;

        void StartRemoteControl()
        {
            StopRemoteControl();
            if (!Permission.AccessPermissionCurrentUser("ModeRemote"))
                return;
            commandListener = new UDPCommandListener(int.Parse(ConfigurationManager.AppSettings["commandPort"]));
            commandListener.Subscribe(new CountRunRemoteController(this));
        }

        void StopRemoteControl()
        {
            commandListener?.Dispose();
            commandListener = null;
        }
    }
}
