// Stand-in for the game server's API (the host is not rebuilt): chat command attributes, and the
// server's dispatch of a typed chat command to the plug-in's handler methods.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Eco.Gameplay.Players;

namespace Eco.Gameplay.Systems.Chat
{
    public interface IChatCommandHandler
    {
    }

    public enum ChatAuthorizationLevel
    {
        User,
        Admin,
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ChatCommandAttribute : Attribute
    {
        public ChatCommandAttribute(string name, string helpText, ChatAuthorizationLevel level)
        {
            Name = name;
            HelpText = helpText;
            Level = level;
        }

        public string Name { get; }
        public string HelpText { get; }
        public ChatAuthorizationLevel Level { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ChatSubCommandAttribute : Attribute
    {
        public ChatSubCommandAttribute(string parent, string helpText, string shortcut, ChatAuthorizationLevel level)
        {
            Parent = parent;
            HelpText = helpText;
            Shortcut = shortcut;
            Level = level;
        }

        public string Parent { get; }
        public string HelpText { get; }
        public string Shortcut { get; }
        public ChatAuthorizationLevel Level { get; }
    }

    /// <summary>
    /// Runs "/shortcut arg1, arg2" or "/parent subcommand arg1, arg2" for a user. The handlers are
    /// the plug-in's IChatCommandHandler classes, found by reflection as the server does.
    /// </summary>
    public class ChatManager
    {
        private readonly List<MethodInfo> parents = new();
        private readonly List<MethodInfo> subCommands = new();

        public ChatManager(Assembly plugin)
        {
            var handlers = plugin.GetTypes().Where(t => typeof(IChatCommandHandler).IsAssignableFrom(t));
            foreach (MethodInfo method in handlers.SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static)))
            {
                if (method.IsDefined(typeof(ChatCommandAttribute)))
                    parents.Add(method);
                if (method.IsDefined(typeof(ChatSubCommandAttribute)))
                    subCommands.Add(method);
            }
        }

        /// <summary>
        /// Run never reads the Level of either attribute, so in this stub any user can run an Admin
        /// command; the game server refuses admin-level commands to players who are not admins.
        /// </summary>
        public void Run(User user, string line)
        {
            string[] words = line.Trim().TrimStart('/').Split(' ', 2);
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            MethodInfo parent = parents.FirstOrDefault(m => Same(m.Name, words[0]));
            MethodInfo command;

            if (parent != null && rest.Length == 0)
            {
                Invoke(user, parent, Array.Empty<string>());
                user.Player.Msg($"/{parent.Name.ToLowerInvariant()}: {parent.GetCustomAttribute<ChatCommandAttribute>().HelpText}");
                foreach (MethodInfo sub in subCommands.Where(m => Same(SubCommand(m).Parent, parent.Name)))
                    user.Player.Msg($"  {sub.Name.ToLowerInvariant()} (/{SubCommand(sub).Shortcut}): {SubCommand(sub).HelpText}");
                return;
            }
            if (parent != null)
            {
                words = rest.Split(' ', 2);
                rest = words.Length > 1 ? words[1].Trim() : string.Empty;
                command = subCommands.FirstOrDefault(m => Same(SubCommand(m).Parent, parent.Name) && Same(m.Name, words[0]));
            }
            else
                command = subCommands.FirstOrDefault(m => Same(SubCommand(m).Shortcut, words[0]));

            if (command == null)
            {
                user.Player.Msg($"Unknown command: {line.Trim()}");
                return;
            }
            string[] args = rest.Length == 0 ? Array.Empty<string>() : rest.Split(',').Select(a => a.Trim()).ToArray();
            if (!Invoke(user, command, args))
            {
                var names = command.GetParameters().Where(p => p.ParameterType != typeof(User)).Select(p => p.Name);
                user.Player.Msg($"Usage: /{SubCommand(command).Shortcut} {string.Join(", ", names)}");
            }
        }

        /// <summary>
        /// Converts the arguments to the method's parameter types and calls it; false when they
        /// don't fit.
        /// </summary>
        private static bool Invoke(User user, MethodInfo method, string[] args)
        {
            ParameterInfo[] parameters = method.GetParameters();
            bool takesUser = parameters.Length > 0 && parameters[0].ParameterType == typeof(User);
            int first = takesUser ? 1 : 0;
            if (parameters.Length - first != args.Length)
                return false;
            var values = new List<object>();
            if (takesUser)
                values.Add(user);
            try
            {
                values.AddRange(args.Select((a, i) => Convert.ChangeType(a, parameters[first + i].ParameterType, CultureInfo.InvariantCulture)));
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
            method.Invoke(null, values.ToArray());
            return true;
        }

        private static ChatSubCommandAttribute SubCommand(MethodInfo method) => method.GetCustomAttribute<ChatSubCommandAttribute>();

        private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}
