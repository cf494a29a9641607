/*
 * Maps string cheat ids to handlers that reach game singletons, fields and methods through
 * reflection. Invoke and KnownCheats lazily run Bootstrap, which clears every handler and every
 * cached reflection member and then registers the built-in cheats. A Unity load hook also runs
 * Bootstrap once after assemblies load. Handlers find their targets on demand through ResolveType
 * and the Get* helpers, which cache what they find in static fields shared by all handlers until
 * the next Bootstrap. A handler reports a missing target as an anonymous object with ok false and
 * an error code, and most report success with ok true.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Martian.QA
{
    /// <summary>
    /// Dispatches QA cheats by name. Handlers reach existing Martian game code
    /// (GameManager.LeaveRoom, GameEditor public cheat methods) through reflection
    /// and return { ok:false, error:"<specific>" } when the cheat path is unavailable.
    /// Unknown cheats return null.
    /// </summary>
    public static class CheatRegistry
    {
        /// <summary>
        /// A handler returns either an anonymous result object or, for the editor pass-through
        /// cheats, whatever the reflected method returns.
        /// </summary>
        public delegate object CheatHandler();

        /// <summary>
        /// Ordinal comparison makes ids case-sensitive, so "killClient" matches but "KillClient"
        /// does not.
        /// </summary>
        private static readonly Dictionary<string, CheatHandler> handlers =
            new Dictionary<string, CheatHandler>(StringComparer.Ordinal);

        /// <summary>
        /// Set after Bootstrap finishes; ClearForTests resets it so the next Invoke or KnownCheats
        /// rebuilds the built-in set.
        /// </summary>
        private static bool _bootstrapped;
        /// <summary>
        /// Reflection cache shared by all handlers. Each Get* helper fills its group lazily, and
        /// Bootstrap nulls them all so types are resolved again after a reset.
        /// </summary>
        private static Type _editorType;
        private static FieldInfo _editorSField;
        private static Type _gameManagerType;
        private static FieldInfo _gameManagerSField;
        private static MethodInfo _leaveRoomMethod;
        private static Type _gameType;
        private static FieldInfo _gameSField;
        private static FieldInfo _gameOtherPlayersField;
        private static FieldInfo _gameClientField;
        private static FieldInfo _playerActorIdField;
        /// <summary>
        /// The player fields are read from the runtime type of the first non-null player a roster
        /// cheat sees, and both getRosterCount and getRoster reuse them.
        /// </summary>
        private static FieldInfo _playerIsBotField;
        private static FieldInfo _playerNicknameField;
        private static FieldInfo _playerTeamNameField;
        private static FieldInfo _playerIsClientField;
        private static Type _chatType;
        private static FieldInfo _chatSField;
        private static FieldInfo _chatMessagesField;
        private static FieldInfo _chatInputField;
        private static MethodInfo _chatSendMethod;
        private static Type _netPlayerType;
        private static Type _photonViewType;

        public static void Register(string cheatId, CheatHandler handler)
        {
            // Empty ids and null handlers are dropped without any error.
            if (string.IsNullOrEmpty(cheatId) || handler == null)
                return;
            // The indexer replaces any existing entry, so a later registration for the same id
            // wins.
            handlers[cheatId] = handler;
        }

        private static void EnsureBootstrapped()
        {
            if (_bootstrapped)
                return;
            // Bootstrap runs before the flag is set; Bootstrap clears the table, so handlers
            // registered by other code before this point are lost.
            Bootstrap();
            _bootstrapped = true;
        }

        public static object Invoke(string cheatId)
        {
            if (string.IsNullOrEmpty(cheatId))
                return null;
            // Bootstrapping before the lookup keeps the built-in cheats available even after
            // ClearForTests emptied the table.
            EnsureBootstrapped();
            if (!handlers.TryGetValue(cheatId, out CheatHandler handler))
                return null;
            return handler();
        }

        public static IReadOnlyCollection<string> KnownCheats()
        {
            EnsureBootstrapped();
            // Returns a copy, so later Register calls do not change a list a caller already holds.
            return new List<string>(handlers.Keys);
        }

        public static void ClearForTests()
        {
            handlers.Clear();
            _bootstrapped = false;
        }

        private static Type ResolveType(string fullName)
        {
            // Scans every loaded assembly in order and returns the first match. Passing false to
            // GetType makes a miss return null instead of throwing.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (var i = 0; i < assemblies.Length; i++)
            {
                var t = assemblies[i].GetType(fullName, false);
                if (t != null)
                    return t;
            }
            return null;
        }

        private static object GetEditor()
        {
            // While the type is unresolved the lookup is retried on each call. Once the type is
            // found but has no public static "s" field, this returns null until the next
            // Bootstrap.
            if (_editorType == null)
            {
                _editorType = ResolveType("Martian.GameEditor");
                if (_editorType != null)
                    _editorSField = _editorType.GetField("s", BindingFlags.Static | BindingFlags.Public);
            }
            return _editorSField?.GetValue(null);
        }

        private static object GetGameManager()
        {
            if (_gameManagerType == null)
            {
                _gameManagerType = ResolveType("Martian.GameManager");
                if (_gameManagerType != null)
                {
                    _gameManagerSField = _gameManagerType.GetField("s", BindingFlags.Static | BindingFlags.Public);
                    // LeaveRoom is resolved together with the singleton field, so leaveRoomNow
                    // must call GetGameManager before it reads _leaveRoomMethod.
                    _leaveRoomMethod = _gameManagerType.GetMethod(
                        "LeaveRoom", BindingFlags.Public | BindingFlags.Instance);
                }
            }
            return _gameManagerSField?.GetValue(null);
        }

        private static object GetGame()
        {
            if (_gameType == null)
            {
                _gameType = ResolveType("Martian.Game");
                if (_gameType != null)
                {
                    _gameSField = _gameType.GetField("s", BindingFlags.Static | BindingFlags.Public);
                    _gameOtherPlayersField = _gameType.GetField("otherPlayers", BindingFlags.Public | BindingFlags.Instance);
                    // _client is non-public, so it needs NonPublic binding; getRoster relies on it
                    // for the local player.
                    _gameClientField = _gameType.GetField("_client", BindingFlags.NonPublic | BindingFlags.Instance);
                }
            }
            return _gameSField?.GetValue(null);
        }

        /// <summary>
        /// Unity calls this once after assemblies load, so the table is normally filled before any
        /// cheat is invoked.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterAssembliesLoaded)]
        private static void RuntimeBootstrap()
        {
            Bootstrap();
            _bootstrapped = true;
        }

        private static void Bootstrap()
        {
            // Wipes every registration, including ones added from outside, so external cheats must
            // be registered after bootstrapping.
            handlers.Clear();

            _editorType = null;
            _editorSField = null;
            _gameManagerType = null;
            _gameManagerSField = null;
            _leaveRoomMethod = null;
            _gameType = null;
            _gameSField = null;
            _gameOtherPlayersField = null;
            _gameClientField = null;
            _playerActorIdField = null;
            _playerIsBotField = null;
            _playerNicknameField = null;
            _playerTeamNameField = null;
            _playerIsClientField = null;
            _chatType = null;
            _chatSField = null;
            _chatMessagesField = null;
            _chatInputField = null;
            _chatSendMethod = null;
            _netPlayerType = null;
            _photonViewType = null;

            // Each entry maps a cheat id to a parameterless public instance method on the
            // GameEditor singleton, looked up by name on first use.
            RegisterEditorCheat("killClient", "KillClient");
            RegisterEditorCheat("toggleClientKinematic", "ToggleClientKinematic");
            RegisterEditorCheat("hurtClient", "HurtClient");
            RegisterEditorCheat("makeClientInvincible", "MakeClientInvincible");
            RegisterEditorCheat("toggleBots", "ToggleBots");
            RegisterEditorCheat("togglePretendSlowFPS", "TogglePretendSlowFPS");
            RegisterEditorCheat("toggleBotShooting", "ToggleBotShooting");
            RegisterEditorCheat("forceEndRound", "ForceEndRound");
            RegisterEditorCheat("grabEnemyFlag", "GrabEnemyFlag");
            RegisterEditorCheat("toggleInfiniTurbo", "ToggleInfiniTurbo");
            RegisterEditorCheat("maxUpgrades", "MaxUpgrades");
            RegisterEditorCheat("toggleConsole", "ToggleConsole");
            RegisterEditorCheat("clearConsole", "ClearConsole");
            RegisterEditorCheat("teleportToEnemyBase", "TeleportToEnemyBase");
            RegisterEditorCheat("killAllBots", "KillAllBots");

            // leaveRoomNow: GameManager.LeaveRoom(false).
            Register("leaveRoomNow", () =>
            {
                var gm = GetGameManager();
                if (gm == null)
                    return new { ok = false, cheat = "leaveRoomNow", error = "no-gamemanager" };
                // This is checked only after GetGameManager, because that call is what fills
                // _leaveRoomMethod.
                if (_leaveRoomMethod == null)
                    return new { ok = false, cheat = "leaveRoomNow", error = "no-method" };
                _leaveRoomMethod.Invoke(gm, new object[] { false });
                return new { ok = true, cheat = "leaveRoomNow" };
            });

            // spawnNetworkBot: GameEditor.SpawnNetworkBotCheat().
            Register("spawnNetworkBot", () =>
            {
                var ed = GetEditor();
                if (ed == null)
                    return new { ok = false, cheat = "spawnNetworkBot", error = "no-editor" };
                // Unlike the RegisterEditorCheat entries, this lookup is repeated on every call
                // and is not cached.
                var m = _editorType.GetMethod("SpawnNetworkBotCheat",
                    BindingFlags.Public | BindingFlags.Instance);
                if (m == null)
                    return new { ok = false, cheat = "spawnNetworkBot", error = "no-method" };
                // The method's own return value is passed back unchanged; a void method yields
                // null here.
                return m.Invoke(ed, null);
            });

            // pingPeer: GameEditor.PingPeerCheat().
            Register("pingPeer", () =>
            {
                var ed = GetEditor();
                if (ed == null)
                    return new { ok = false, cheat = "pingPeer", error = "no-editor" };
                var m = _editorType.GetMethod("PingPeerCheat",
                    BindingFlags.Public | BindingFlags.Instance);
                if (m == null)
                    return new { ok = false, cheat = "pingPeer", error = "no-method" };
                return m.Invoke(ed, null);
            });

            // Counts only the otherPlayers collection, so unlike getRoster it leaves out the local
            // _client.
            Register("getRosterCount", () =>
            {
                var g = GetGame();
                if (g == null)
                    return new { ok = false, cheat = "getRosterCount", error = "no-game" };
                if (_gameOtherPlayersField == null)
                    return new { ok = false, cheat = "getRosterCount", error = "no-otherplayers-field" };
                var raw = _gameOtherPlayersField.GetValue(g) as System.Collections.IEnumerable;
                var roster = new List<(int actor, bool isBot)>();
                if (raw != null)
                {
                    foreach (var p in raw)
                    {
                        if (p == null) continue;
                        // The fields are resolved from the first non-null player and cached; a
                        // missing field stays null and is looked up again on the next player.
                        if (_playerActorIdField == null || _playerIsBotField == null)
                        {
                            var pt = p.GetType();
                            if (_playerActorIdField == null) _playerActorIdField = pt.GetField("actorID", BindingFlags.Public | BindingFlags.Instance);
                            if (_playerIsBotField == null) _playerIsBotField = pt.GetField("isBot", BindingFlags.Public | BindingFlags.Instance);
                        }
                        // A missing field or a null value counts as actor 0, which RosterSummary
                        // leaves out of its distinct and duplicate checks.
                        var actor = _playerActorIdField != null ? (int)(_playerActorIdField.GetValue(p) ?? 0) : 0;
                        var bot = _playerIsBotField != null && (bool)(_playerIsBotField.GetValue(p) ?? false);
                        roster.Add((actor, bot));
                    }
                }
                var summary = RosterSummary.Summarize(roster);
                return new
                {
                    ok = true,
                    cheat = "getRosterCount",
                    total = summary.total,
                    humans = summary.humans,
                    bots = summary.bots,
                    distinctActors = summary.distinctActors,
                    hasDuplicateActor = summary.hasDuplicateActor,
                };
            });

            Register("getRoster", () =>
            {
                var g = GetGame();
                if (g == null)
                    return new { ok = false, cheat = "getRoster", error = "no-game" };
                if (_gameOtherPlayersField == null)
                    return new { ok = false, cheat = "getRoster", error = "no-otherplayers-field" };
                var entries = new List<object>();
                var actorIds = new List<int>();
                var nameKeys = new List<string>();
                // Reads each player by reflection. Missing fields fall back to 0, false or "", so
                // a partly matching type still produces an entry.
                void AddPlayer(object player)
                {
                    if (player == null) return;
                    var pt = player.GetType();
                    if (_playerActorIdField == null) _playerActorIdField = pt.GetField("actorID", BindingFlags.Public | BindingFlags.Instance);
                    if (_playerIsBotField == null) _playerIsBotField = pt.GetField("isBot", BindingFlags.Public | BindingFlags.Instance);
                    if (_playerNicknameField == null) _playerNicknameField = pt.GetField("nickname", BindingFlags.Public | BindingFlags.Instance);
                    if (_playerTeamNameField == null) _playerTeamNameField = pt.GetField("teamName", BindingFlags.Public | BindingFlags.Instance);
                    if (_playerIsClientField == null) _playerIsClientField = pt.GetField("isClient", BindingFlags.Public | BindingFlags.Instance);
                    var actor = _playerActorIdField != null ? (int)(_playerActorIdField.GetValue(player) ?? 0) : 0;
                    var isBot = _playerIsBotField != null && (bool)(_playerIsBotField.GetValue(player) ?? false);
                    var isClient = _playerIsClientField != null && (bool)(_playerIsClientField.GetValue(player) ?? false);
                    var nick = _playerNicknameField != null ? (_playerNicknameField.GetValue(player) as string) ?? "" : "";
                    var team = _playerTeamNameField != null ? (_playerTeamNameField.GetValue(player) as string) ?? "" : "";
                    entries.Add(new { actorID = actor, nickname = nick, teamName = team, isBot, isClient });
                    // Actor ids of zero or below are kept in the roster but left out of the
                    // duplicate check.
                    if (actor > 0)
                        actorIds.Add(actor);
                    // Two entries with nickname "Ann" on team "red" both give the key "Ann|red"
                    // and flag hasDuplicateNicknameTeam.
                    nameKeys.Add(nick + "|" + team);
                }
                // Game._client is the local player, which is not in otherPlayers — add it explicitly.
                AddPlayer(_gameClientField != null ? _gameClientField.GetValue(g) : null);
                var raw = _gameOtherPlayersField.GetValue(g) as System.Collections.IEnumerable;
                if (raw != null)
                    foreach (var p in raw) AddPlayer(p);
                // Duplicates are found by comparing counts: actor ids [3, 5, 3] give a list count
                // of 3 against a set count of 2, so the flag is true.
                var anyDupActor = actorIds.Count != new HashSet<int>(actorIds).Count;
                var anyDupName = nameKeys.Count != new HashSet<string>(nameKeys).Count;
                return new { ok = true, cheat = "getRoster", count = entries.Count, roster = entries, hasDuplicateActor = anyDupActor, hasDuplicateNicknameTeam = anyDupName };
            });

            Register("loadChosenMap", () =>
            {
                // MainMenu and its members are resolved again on every call rather than cached.
                var mmType = ResolveType("Martian.MainMenu");
                if (mmType == null)
                    return new { ok = false, cheat = "loadChosenMap", error = "no-mainmenu-type" };
                var mmField = mmType.GetField("s", BindingFlags.Static | BindingFlags.Public);
                var mm = mmField != null ? mmField.GetValue(null) : null;
                if (mm == null)
                    return new { ok = false, cheat = "loadChosenMap", error = "no-mainmenu-instance" };
                var method = mmType.GetMethod("loadChosenMap", BindingFlags.Public | BindingFlags.Instance);
                if (method == null)
                    return new { ok = false, cheat = "loadChosenMap", error = "no-method" };
                method.Invoke(mm, null);
                return new { ok = true, cheat = "loadChosenMap" };
            });

            Register("chooseTeamRed", () =>
            {
                var cgType = ResolveType("Martian.CanvasGame");
                if (cgType == null)
                    return new { ok = false, cheat = "chooseTeamRed", error = "no-canvasgame-type" };
                var cgField = cgType.GetField("s", BindingFlags.Static | BindingFlags.Public);
                var cg = cgField != null ? cgField.GetValue(null) : null;
                if (cg == null)
                    return new { ok = false, cheat = "chooseTeamRed", error = "no-canvasgame-instance" };
                var method = cgType.GetMethod("chooseTeam", BindingFlags.Public | BindingFlags.Instance);
                if (method == null)
                    return new { ok = false, cheat = "chooseTeamRed", error = "no-method" };
                // Passes the literal team name "red" as the single argument to chooseTeam.
                method.Invoke(cg, new object[] { "red" });
                return new { ok = true, cheat = "chooseTeamRed", team = "red" };
            });

            Register("createRoom", () =>
            {
                var mmType = ResolveType("Martian.MainMenu");
                if (mmType == null)
                    return new { ok = false, cheat = "createRoom", error = "no-mainmenu-type" };
                var mmField = mmType.GetField("s", BindingFlags.Static | BindingFlags.Public);
                var mm = mmField != null ? mmField.GetValue(null) : null;
                if (mm == null)
                    return new { ok = false, cheat = "createRoom", error = "no-mainmenu-instance" };
                // Passing the parameter types selects the createRoom overload that takes exactly
                // one int.
                var method = mmType.GetMethod("createRoom", BindingFlags.Public | BindingFlags.Instance, null,
                    new[] { typeof(int) }, null);
                if (method == null)
                    return new { ok = false, cheat = "createRoom", error = "no-method" };
                // The resolved index is also echoed back in the success result as mapIndex.
                var mapIndex = ResolveFirstBuildEnabledMapIndex();
                method.Invoke(mm, new object[] { mapIndex });
                return new { ok = true, cheat = "createRoom", mapIndex };
            });

            // Chat fields (Martian.mgChat.s singleton).
            Register("getChatState", () =>
            {
                var mg = GetChat();
                if (mg == null)
                    return new { ok = false, cheat = "getChatState", error = "no-chat" };
                // Fails with no-messages-field if the field is missing, null, or not a
                // List<string>.
                if (!(_chatMessagesField?.GetValue(mg) is List<string> messages))
                    return new { ok = false, cheat = "getChatState", error = "no-messages-field" };
                return new
                {
                    ok = true,
                    cheat = "getChatState",
                    count = messages.Count,
                    lastMessage = messages.Count > 0 ? messages[messages.Count - 1] : "",
                };
            });

            Register("sendChat", () =>
            {
                var mg = GetChat();
                if (mg == null)
                    return new { ok = false, cheat = "sendChat", error = "no-chat" };
                if (_chatInputField == null || _chatSendMethod == null)
                    return new { ok = false, cheat = "sendChat", error = "no-send-path" };

                var input = _chatInputField.GetValue(mg);
                if (input == null)
                    return new { ok = false, cheat = "sendChat", error = "no-inputfield" };

                var textProperty = input.GetType().GetProperty(
                    "text", BindingFlags.Public | BindingFlags.Instance);
                if (textProperty == null)
                    return new { ok = false, cheat = "sendChat", error = "no-text-prop" };
                // Fills the chat input with a fixed probe text so that SendChat has something to
                // send.
                textProperty.SetValue(input, "qa-probe-chat");

                var sendParameters = _chatSendMethod.GetParameters();
                // If SendChat takes a single enum parameter, the argument is that enum's member
                // with underlying value 0; otherwise a boxed int 0 is passed.
                var sendType = sendParameters.Length == 1 && sendParameters[0].ParameterType.IsEnum
                    ? sendParameters[0].ParameterType
                    : null;
                object targetArg = sendType != null
                    ? Enum.ToObject(sendType, 0)
                    : 0;
                _chatSendMethod.Invoke(mg, new[] { targetArg });
                return new { ok = true, cheat = "sendChat" };
            });

            Register("getSceneTankCount", () =>
            {
                var netType = GetNetPlayerType();
                if (netType == null)
                    return new { ok = false, cheat = "getSceneTankCount", error = "no-netplayer-type" };

                var pvType = GetPhotonViewType();
                if (pvType == null)
                    return new { ok = false, cheat = "getSceneTankCount", error = "no-photonview-type" };

                // No sort order is requested, so the order of the returned components is not
                // defined.
                var players = UnityEngine.Object.FindObjectsByType(
                    netType, FindObjectsSortMode.None);
                if (players == null)
                    return new { ok = false, cheat = "getSceneTankCount", error = "find-failed" };

                var ownerProp = pvType.GetProperty("owner", BindingFlags.Public | BindingFlags.Instance);
                // The owner's ID field is cached only for this call, from the first owner found.
                FieldInfo idField = null;
                var actorIds = new List<int>();
                var unresolved = 0;
                foreach (var raw in players)
                {
                    var comp = raw as Component;
                    if (comp == null)
                        continue;
                    var pv = comp.GetComponent(pvType);
                    var ownerObj = pv != null ? ownerProp?.GetValue(pv) : null;
                    var actor = 0;
                    if (ownerObj != null)
                    {
                        if (idField == null)
                            idField = ownerObj.GetType().GetField("ID", BindingFlags.Public | BindingFlags.Instance);
                        if (idField != null)
                            actor = (int)(idField.GetValue(ownerObj) ?? 0);
                    }
                    // An actor of zero or below, a missing PhotonView, or a missing owner counts
                    // as unresolved. For example, owners 2, 2 and 5 plus one tank with no view
                    // give resolved 3, unresolved 1, distinctActors 2 and hasDuplicateActor true.
                    if (actor > 0)
                        actorIds.Add(actor);
                    else
                        unresolved++;
                }
                var distinct = new HashSet<int>(actorIds).Count;
                var duplicateActor = actorIds.Count != distinct;
                return new
                {
                    ok = true,
                    cheat = "getSceneTankCount",
                    totalComponents = players.Length,
                    resolved = actorIds.Count,
                    unresolved,
                    distinctActors = distinct,
                    hasDuplicateActor = duplicateActor,
                };
            });
        }

        private static object GetChat()
        {
            if (_chatType == null)
            {
                _chatType = ResolveType("Martian.mgChat");
                if (_chatType != null)
                {
                    _chatSField = _chatType.GetField("s", BindingFlags.Static | BindingFlags.Public);
                    _chatMessagesField = _chatType.GetField("messages", BindingFlags.Public | BindingFlags.Instance);
                    _chatInputField = _chatType.GetField("inputField", BindingFlags.Public | BindingFlags.Instance);
                    _chatSendMethod = _chatType.GetMethod(
                        "SendChat", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                }
            }
            return _chatSField?.GetValue(null);
        }

        private static Type GetNetPlayerType()
        {
            if (_netPlayerType == null)
                _netPlayerType = ResolveType("Martian.mgNetPlayer");
            return _netPlayerType;
        }

        private static Type GetPhotonViewType()
        {
            if (_photonViewType == null)
                _photonViewType = ResolveType("PhotonView");
            return _photonViewType;
        }

        private static int ResolveFirstBuildEnabledMapIndex()
        {
            return 0;
        }

        private static void RegisterEditorCheat(string cheatId, string methodName)
        {
            // Each cheat closure keeps its own cached method, which is looked up again only while
            // it is still null.
            MethodInfo method = null;
            Register(cheatId, () =>
            {
                var ed = GetEditor();
                // Unlike the other failures, this result carries no cheat key.
                if (ed == null)
                    return new { ok = false, error = "no-editor" };
                if (method == null)
                    method = _editorType.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
                if (method == null)
                    return new { ok = false, error = "no-method", cheat = cheatId };
                method.Invoke(ed, null);
                return new { ok = true, cheat = cheatId };
            });
        }
    }
}
