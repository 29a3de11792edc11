// Small working replacement for the mod framework's groups: what the plug-in's config implements.
namespace Eco.EM.Framework.Groups
{
    public class SimpleGroupUser
    {
    }

    public interface IGroupAuthorizable
    {
        bool Permit(SimpleGroupUser user);
    }
}
