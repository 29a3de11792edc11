// Stand-in for the game server's API (the host is not rebuilt): the plug-in interfaces the server
// calls and the task it hands to Initialize.
namespace Eco.Core.Plugins.Interfaces
{
    public interface IModKitPlugin
    {
        string GetStatus();
    }

    public interface IServerPlugin
    {
    }

    public interface IInitializablePlugin
    {
        void Initialize(Eco.Core.Utils.TimedTask timer);
    }
}

namespace Eco.Core.Utils
{
    public class TimedTask
    {
    }
}
