/*
 * Builds scene objects directly and runs cheats through CheatHost.Current, reading each answer as
 * JSON the way a driver sees it. AddComponent's Awake replaces the static s instances, so every
 * test acts on the objects it has just made. Objects from earlier tests stay in the static scene
 * list.
 */
using System.Text.Json;
using Martian.QA;
using Synua.Core.QA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Martian.Tests
{
    // Cheats through CheatHost.Current, as a QA driver runs them, on the game stand-in's scene objects.
    public class GameCheatTests
    {
        public GameCheatTests()
        {
            // xUnit creates a new instance for each Fact, so this registration runs before every
            // test.
            SynuaHostBootstrap.RegisterForTests();
        }

        // The answer as the driver sees it: JSON.
        private static JsonElement Run(string cheatId)
        {
            // A null answer becomes a JSON null element, and GetProperty on that element throws.
            return JsonSerializer.SerializeToElement(CheatHost.Current.Invoke(cheatId));
        }

        /// <summary>
        /// GetProperty throws KeyNotFoundException when the answer has no "ok" property.
        /// </summary>
        private static bool Ok(JsonElement answer) => answer.GetProperty("ok").GetBoolean();

        private static Game MakeGame(params Player[] others)
        {
            var game = new GameObject("Game").AddComponent<Game>();
            game.client = new Player { actorID = 1, nickname = "Pilot", teamName = "blue", isClient = true };
            game.otherPlayers.AddRange(others);
            return game;
        }

        /// <summary>
        /// A null owner makes a tank that the tank count reports as unresolved.
        /// </summary>
        private static void AddTank(PhotonPlayer owner)
        {
            var tank = new GameObject("Tank");
            tank.AddComponent<mgNetPlayer>();
            tank.AddComponent<PhotonView>().owner = owner;
        }

        [Fact]
        public void EditorCheatChangesTheLocalPlayerAndAnswersNoEditorWithoutOne()
        {
            var game = MakeGame();
            new GameObject("GameEditor").AddComponent<GameEditor>();

            Assert.True(Ok(Run("killClient")));
            Assert.Equal(0, game.client.health);

            // The editor object still exists, but editor cheats go through GameEditor.s, so
            // clearing it makes them answer "no-editor".
            GameEditor.s = null;
            Assert.Equal("no-editor", Run("hurtClient").GetProperty("error").GetString());
        }

        [Fact]
        public void SpawnedNetworkBotIsListedByGetRoster()
        {
            // The client has actor ID 1 and the rival 2, so the spawned bot gets max(1, 2) + 1 =
            // 3.
            MakeGame(new Player { actorID = 2, nickname = "Rival" });
            new GameObject("GameEditor").AddComponent<GameEditor>();

            var actorID = Run("spawnNetworkBot").GetProperty("actorID").GetInt32();

            Assert.Equal(3, actorID);
            Assert.Contains(Run("getRoster").GetProperty("roster").EnumerateArray(),
                p => p.GetProperty("actorID").GetInt32() == actorID && p.GetProperty("isBot").GetBoolean());
        }

        [Fact]
        public void RoomAndMenuCheatsReachTheMenuCanvasAndGameManager()
        {
            MakeGame();
            var menu = new GameObject("MainMenu").AddComponent<MainMenu>();
            new GameObject("CanvasGame").AddComponent<CanvasGame>();
            var manager = new GameObject("GameManager").AddComponent<GameManager>();

            // The test compares the map index taken from the answer with roomMap and checks no
            // fixed number.
            var mapIndex = Run("createRoom").GetProperty("mapIndex").GetInt32();
            Assert.Equal(mapIndex, menu.roomMap);
            Assert.True(Ok(Run("chooseTeamRed")));
            // The local player is roster[0], and chooseTeamRed changed its team from "blue" to
            // "red".
            Assert.Equal("red", Run("getRoster").GetProperty("roster")[0].GetProperty("teamName").GetString());
            Assert.True(Ok(Run("leaveRoomNow")));
            Assert.False(manager.inRoom);
        }

        [Fact]
        public void RosterCheatsCountBotsAndTheLocalPlayerAndFlagRepeatedActors()
        {
            MakeGame(
                new Player { actorID = 2, nickname = "Rival", teamName = "red" },
                new Player { actorID = 3, nickname = "Bot 3", teamName = "red", isBot = true },
                new Player { actorID = 2, nickname = "Rival (rejoined)", teamName = "red" });

            // The count covers the three other players: humans are the two Rival entries, bots is
            // Bot 3, and the distinct actors are {2, 3}.
            var count = Run("getRosterCount");
            Assert.Equal(3, count.GetProperty("total").GetInt32());
            Assert.Equal(2, count.GetProperty("humans").GetInt32());
            Assert.Equal(1, count.GetProperty("bots").GetInt32());
            Assert.Equal(2, count.GetProperty("distinctActors").GetInt32());
            Assert.True(count.GetProperty("hasDuplicateActor").GetBoolean());

            var roster = Run("getRoster");
            // Here the count is four, because the local player with actor 1 is included.
            Assert.Equal(4, roster.GetProperty("count").GetInt32());
            Assert.True(roster.GetProperty("hasDuplicateActor").GetBoolean());
            // Actor 2 repeats, but the nicknames "Rival" and "Rival (rejoined)" differ, so no
            // nickname and team pair repeats.
            Assert.False(roster.GetProperty("hasDuplicateNicknameTeam").GetBoolean());
        }

        [Fact]
        public void SentChatIsTheLastOfOneMoreMessage()
        {
            var chat = new GameObject("Chat").AddComponent<mgChat>();
            chat.inputField = chat.gameObject.AddComponent<InputField>();
            chat.messages.Add("hello");

            // After one existing message, sending adds the probe text as the second and last
            // message.
            Assert.True(Ok(Run("sendChat")));
            var state = Run("getChatState");

            Assert.Equal(2, state.GetProperty("count").GetInt32());
            Assert.Equal("qa-probe-chat", state.GetProperty("lastMessage").GetString());
        }

        [Fact]
        public void SceneTankCountResolvesOwnersAndFlagsARepeatedOne()
        {
            AddTank(new PhotonPlayer { ID = 4 });
            AddTank(new PhotonPlayer { ID = 5 });
            // Owners 4 and 5 resolve, and the null owner counts as unresolved: 2 and 1.
            AddTank(null);

            var tanks = Run("getSceneTankCount");
            Assert.Equal(2, tanks.GetProperty("resolved").GetInt32());
            Assert.Equal(1, tanks.GetProperty("unresolved").GetInt32());
            Assert.False(tanks.GetProperty("hasDuplicateActor").GetBoolean());

            // A second tank owned by ID 5 makes the actor repeat.
            AddTank(new PhotonPlayer { ID = 5 });
            Assert.True(Run("getSceneTankCount").GetProperty("hasDuplicateActor").GetBoolean());
        }
    }
}
