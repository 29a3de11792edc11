// The game server's part, in short: logs two users in, loads the plug-in, then runs each line of
// standard input as a chat command typed by "admin". What each user receives is printed.
using System;
using Eco.Core.Utils;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Welbeto.Timed;

User admin = UserManager.Login("admin");
UserManager.Login("player");

var plugin = new TimedMessagesDirector();
plugin.Initialize(new TimedTask());
Console.WriteLine($"{plugin}: {plugin.GetStatus()}");

var chat = new ChatManager(typeof(TimedMessagesDirector).Assembly);
string line;
while ((line = Console.ReadLine()) != null)
    chat.Run(admin, line);
