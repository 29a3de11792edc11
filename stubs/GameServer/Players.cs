// Stand-in for the game server's API (the host is not rebuilt): users, their players and who is
// online. What a user receives is printed to standard output, naming the user, with the game's
// rich-text tags left out.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Eco.Gameplay.Players
{
    public class User
    {
        public User(string name)
        {
            Name = name;
            Player = new Player(this);
        }

        public string Name { get; }
        public Player Player { get; }
    }

    public class Player
    {
        private readonly User user;

        public Player(User user)
        {
            this.user = user;
        }

        public void Msg(string text)
        {
            Console.WriteLine($"[{user.Name}] chat: {Plain(text)}");
        }

        public void OpenInfoPanel(string title, string text, string panelId)
        {
            Console.WriteLine($"[{user.Name}] panel \"{Plain(title)}\": {Plain(text)}");
        }

        private static string Plain(string text) => Regex.Replace(text, "<[^>]*>", "");
    }

    public static class UserManager
    {
        public static List<User> OnlineUsers { get; } = new();

        public static User Login(string name)
        {
            var user = new User(name);
            OnlineUsers.Add(user);
            return user;
        }
    }
}
