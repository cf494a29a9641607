/*
 * Starts the game's QA layer the way the engine would, builds a small scene, then acts as a
 * console QA driver. StartEngine runs the start-up methods first, and only after that does Main
 * subscribe to EventBroker.Events, so the subscriptions see every event registered by then.
 * BuildScene creates each component through AddComponent, whose Awake sets the static s instances
 * that the cheats read. With no arguments the program lists the cheat ids; otherwise it runs each
 * argument as a cheat id and prints the answer as JSON.
 */
using System;
using System.Reflection;
using System.Text.Json;
using Martian.QA;
using Synua.Core.QA;
using Synua.Core.SOA;
using Synua.Runtime.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Martian.Example
{
    // The host's part around the QA layer, and no more: the engine's start-up, the scene, and a Synua QA driver.
    public static class Program
    {
        public static void Main(string[] args)
        {
            StartEngine();
            BuildScene();

            foreach (var pair in EventBroker.Events)
            {
                var eventName = pair.Key;
                // The handler prints this event's name on every later Raise, including raises
                // caused by the cheats run below.
                pair.Value.Raised += () => Console.WriteLine("event: " + eventName);
            }
            if (args.Length == 0)
            {
                foreach (var cheatId in CheatHost.Current.KnownCheats())
                    Console.WriteLine(cheatId);
                return;
            }
            // An id the registry does not know answers null, which JsonSerializer prints as
            // "null".
            foreach (var cheatId in args)
                Console.WriteLine(cheatId + ": " + JsonSerializer.Serialize(CheatHost.Current.Invoke(cheatId)));
        }

        // Runs every [RuntimeInitializeOnLoadMethod(AfterAssembliesLoaded)] method of the game, as the engine does.
        public static void StartEngine()
        {
            // Only the assembly that defines CheatRegistry is scanned, including its non-public
            // static methods. A marked method must take no parameters, because Invoke passes none.
            foreach (var type in typeof(CheatRegistry).Assembly.GetTypes())
            {
                foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attribute != null && attribute.loadType == RuntimeInitializeLoadType.AfterAssembliesLoaded)
                        method.Invoke(null, null);
                }
            }
        }

        // The scene, as the game's scene file lays it out.
        private static void BuildScene()
        {
            // AddComponent runs Awake here, which makes this object Game.s.
            var game = new GameObject("Game").AddComponent<Game>();
            game.client = new Player { actorID = 1, nickname = "Pilot", teamName = "blue", isClient = true };
            game.otherPlayers.Add(new Player { actorID = 2, nickname = "Rival", teamName = "red" });
            // With actor IDs 1 to 3 in the scene, spawnNetworkBot takes the highest ID and adds
            // one, giving 4.
            game.otherPlayers.Add(new Player { actorID = 3, nickname = "Bot 3", teamName = "red", isBot = true });
            new GameObject("GameEditor").AddComponent<GameEditor>();
            new GameObject("GameManager").AddComponent<GameManager>();
            new GameObject("MainMenu").AddComponent<MainMenu>();
            new GameObject("CanvasGame").AddComponent<CanvasGame>();
            var chat = new GameObject("Chat").AddComponent<mgChat>();
            // SendChat reads and clears inputField.text, so the chat needs an input field before
            // any chat cheat runs.
            chat.inputField = chat.gameObject.AddComponent<InputField>();

            AddTank(game.client);
            foreach (var player in game.otherPlayers)
                AddTank(player);

            var raiser = new GameObject("GameEventRaiser").AddComponent<GameEventRaiser>();
            // Each asset is named after its file. An asset whose name matches no non-public field
            // of GameEventRaiser is skipped through ?., and that field stays null.
            foreach (var ev in Resources.LoadAll<GameEvent>("SynuaEvents"))
                typeof(GameEventRaiser).GetField(ev.name, BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(raiser, ev);
        }

        private static void AddTank(Player player)
        {
            // Each tank's PhotonView owner ID equals the player's actorID, for example "Tank 2"
            // with owner ID 2.
            var tank = new GameObject("Tank " + player.actorID);
            tank.AddComponent<mgNetPlayer>();
            tank.AddComponent<PhotonView>().owner = new PhotonPlayer { ID = player.actorID };
        }
    }
}
