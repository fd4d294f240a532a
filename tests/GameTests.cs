using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.Storage;
using UnityEngine;
using UnityStandIn;
using Vellenia.GMTK23.Audio;
using Vellenia.GMTK23.Audio.Music;
using Vellenia.GMTK23.Audio.SFX;
using Vellenia.GMTK23.Events;
using Vellenia.GMTK23.Events.Messages;
using Vellenia.GMTK23.Grid;
using Vellenia.GMTK23.Inventory;
using Vellenia.GMTK23.Levels;
using Vellenia.GMTK23.NPCs;
using Vellenia.GMTK23.Presenters;
using Vellenia.GMTK23.Puzzles;
using Vellenia.GMTK23.Room;
using Vellenia.GMTK23.Saving;
using Vellenia.GMTK23.UserInterface;
using Vellenia.PauseSystem;
using Vellenia.UI.MVP;
using Xunit;
using static Vellenia.Arcade.Tests.TestHost;
using Object = UnityEngine.Object;

namespace Vellenia.Arcade.Tests
{
    public class GameTests
    {
        private static List<INpcCharacter> Npcs => Find("NPCs").GetComponent<NpcManager>().Characters;

        private static INpcCharacter Npc(string name) => Npcs.Single(n => ((Component)n).name == name);

        private static InventoryManager Inventory => Find("Inventory").GetComponent<InventoryManager>();

        private static AudioSource Source(string name) =>
            Service<AudioManager>().GetComponentsInChildren<AudioSource>().Single(s => s.name == name);

        private static int _firstShot;

        /// <summary>The FX one-shots since the last <see cref="StartFirstLevel"/>.</summary>
        private static IEnumerable<string> OneShots => Host.OneShots(Source("FX")).Skip(_firstShot).Select(c => c.name);

        /// <summary>The first level from the menu; a repeat left by another test is cleared through LevelFinished.</summary>
        private static void StartFirstLevel()
        {
            _ = Player;
            _firstShot = Host.OneShots(Source("FX")).Count;
            Service<GameStateManager>().ResumeGame();
            Service<Mediator>().Notify(new LevelFinished { Won = true });
            Service<LevelManager>().RestartQueue();
            LoadScene("Menu");
            Play("click Play");
            Frames(1);
        }

        private static bool Until(Func<bool> condition, float seconds)
        {
            for (var time = 0f; time < seconds && !condition(); time += Vellenia.GMTK23.Player.GamePlayer.FrameTime)
            {
                Frames(1);
            }

            return condition();
        }

        private static string Tap(Vector3 world)
        {
            var camera = Camera.main.transform.position;
            return FormattableString.Invariant($"tap {960 + (world.x - camera.x) * 100:0} {540 + (world.y - camera.y) * 100:0}");
        }

        private static Vector3 Cell(string room, int x, int y) => Find(room).transform.position + new Vector3(x + 0.5f, y + 0.5f, 0f);

        [Fact]
        public void Boot_LoadsContextLocalizationAndPresentersThenShowsTheMenuWithMusic()
        {
            _ = Player;
            var progress = new[] { "Current progress is 33.3", "Current progress is 66.6", "Current progress is 100 %" }
                .Select(line => BootLog.IndexOf(line, StringComparison.Ordinal)).ToList();
            Assert.DoesNotContain(-1, progress);
            Assert.Equal(progress.OrderBy(i => i), progress);
            Assert.Contains("Loaded 5 presenters", BootLog);
            Assert.Contains("== Scene: Menu Scene", BootScreen);
            Assert.Contains("MenuPresenter: shown", BootScreen);
            Assert.Contains("Audio Music: Level Music (playing)", BootScreen);
        }

        [Fact]
        public void Menu_AboutBackInstructionsPlayAndExit()
        {
            LoadScene("Menu");
            var about = Play("click About Us", "show");
            Assert.Contains("About: \"Made by Vellenia", about);
            Assert.DoesNotContain("Play: button", about);
            Assert.Equal("Click", OneShots.Last());
            var back = Play("click Back", "show");
            Assert.Contains("Play: button", back);
            Assert.Equal("Back", OneShots.Last());
            Assert.Contains("InstructionsPresenter: shown", Play("click Instructions", "show"));
            Assert.True(Service<MvpManager>().IsActive<InstructionsPresenter>());
            Play("click Back");
            Assert.True(Service<MvpManager>().IsActive<MenuPresenter>());
            var room = Play("click Play", "wait 0.1", "show");
            Assert.Contains("Room Scene", room);
            Assert.Contains("GameStart", OneShots.TakeLast(3));
            LoadScene("Menu");
            Play("click Exit");
            RestoreSingletons();
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void LevelPlay_NpcsSpawnPickPuzzlesByTierAndSolveThemForCoins()
        {
            StartFirstLevel();
            var screen = Play("wait 6", "show");
            Assert.Contains($"Coins: \"{Inventory.Coins}\"", screen);
            Assert.Matches("Time: \"00:3\\d\"", screen);
            Assert.Equal(new[] { "James", "Joseph", "Jennifer", "Jasmine" }, Npcs.Select(n => ((Component)n).name));
            var room = Find("Room 1").GetComponent<RoomManager>();
            Assert.Equal(PuzzleTier.Tier2, Npc("James").Target.GetComponent<IPuzzle>().Tier);
            Assert.Equal(PuzzleTier.Tier1, Npc("Jennifer").Target.GetComponent<IPuzzle>().Tier);
            Assert.Equal(RoomObjectType.RoomDoor, Npc("Joseph").Target.Type);
            var (coins, solved) = (Inventory.Coins, OneShots.Count(s => s == "PuzzleSolved"));
            Assert.True(Until(() => room.Puzzles.Count == 0, 20));
            Frames(1);
            Assert.Empty(room.GetComponentsInChildren<TimerPuzzle>());
            Assert.Equal(solved + 2, OneShots.Count(s => s == "PuzzleSolved"));
            Assert.True(Inventory.Coins >= coins + 4);
            Assert.Contains("LevelDoorUnlocked", OneShots);
            Assert.Equal("Light On", Find("Room 2").GetComponentsInChildren<ExitDoor>().Single().GetComponent<SpriteRenderer>().sprite.name);
        }

        [Fact]
        public void Rooms_NpcsGoThroughTheRoomDoorAndTheCameraFollowsToTheNextRoom()
        {
            StartFirstLevel();
            var second = Find("Room 2").GetComponent<RoomManager>();
            Assert.True(Until(() => Npcs.All(n => n.IsActive && n.RoomManager == second), 45));
            Assert.Equal(second.CameraPoint.transform.position.x, Camera.main.transform.position.x, 2);
            Assert.All(Npcs, n => Assert.InRange(n.Position.x, 12f, 22f));
            var placed = Play("click Barricade", Tap(Cell("Room 2", 6, 4)));
            Assert.Contains("BarricadePlaced", OneShots);
            Assert.False(second.IsEmpty(new Vector2Int(6, 4)), placed);
            Play("wait 0.5", "click Freeze");
            Play(Tap(Npc("Joseph").Position));
            Assert.Contains(Npcs, n => n.CurrentMovementSpeed == 0 && n.GridPosition == Npc("Joseph").GridPosition);
            Assert.True(Until(() => second.GetComponentsInChildren<PuzzleDoor>().Single().Opened, 30));
            Assert.True(Until(() => Npc("James").IsSolvingPuzzle && Npc("James").Position.y > 8f, 15));
        }

        [Fact]
        public void LevelEnd_CountdownWinsTheLevel_EscapeRepeatsIt_TheLastWinEndsTheGame()
        {
            StartFirstLevel();
            Assert.True(Until(() => Find("Level 2(Clone)") != null, 90));
            var firstTry = Find("Level 2(Clone)");
            Assert.True(Until(() => Npc("James").IsActive, 5));
            Assert.Equal(8, Npc("James").Attributes.Logic);
            Assert.True(Until(() => firstTry == null && Find("Level 2(Clone)") != null, 45));
            Assert.True(Until(() => Npc("James").IsSolvingPuzzle, 15));
            Play("wait 12", "click Shock", Tap(Npc("James").Position));
            Assert.True(Until(() => Find("Game Over Scene") != null, 40));
        }

        [Fact]
        public void Items_CoinsRechargeAndButtonsAreInteractableOnlyUpToTheCoins()
        {
            StartFirstLevel();
            Play("wait 0.1");
            Assert.Equal(5, Inventory.Coins);
            Assert.Equal(6, Inventory.Items.Count);
            Play("key Escape", "click Resume", "wait 5");
            Assert.Equal(6, Inventory.Coins);
            var screen = Play("click Earthquake", "show");
            Assert.Equal(1, Inventory.Coins);
            Assert.Contains("Earthquake: button, not interactable", screen);
            Assert.Contains("Shock: button, not interactable", screen);
            Assert.Contains("Earthquake is not interactable", Play("click Earthquake"));
        }

        [Fact]
        public void Barricade_PlacedOnAnEmptyCellIsPunchedDownByTheNpcs()
        {
            StartFirstLevel();
            var room = Find("Room 1").GetComponent<RoomManager>();
            Play("wait 4", "click Barricade", Tap(Cell("Room 1", 8, 4)));
            Assert.Equal(2, Inventory.Coins);
            Assert.False(room.IsEmpty(new Vector2Int(8, 4)));
            Assert.Contains("BarricadePlaced", OneShots);
            Assert.True(Until(() => Source("FX").clip?.name == "BarricadeDamage" && Source("FX").isPlaying, 15));
            Assert.True(Until(() => OneShots.Contains("BarricadeDestroyed"), 20));
            Frames(1);
            Assert.Empty(room.GetComponentsInChildren<Vellenia.GMTK23.Inventory.Items.Obstacles.Instances.BarricadeInstance>());
        }

        [Fact]
        public void Pit_StopsTheFirstNpcThatEntersFor20SecondsThenGoes()
        {
            StartFirstLevel();
            var room = Find("Room 1").GetComponent<RoomManager>();
            Play("wait 4", "click Pit", Tap(Cell("Room 1", 8, 4)));
            Assert.Contains("ItemPlaced", OneShots);
            Assert.True(Until(() => Npcs.Any(n => n.IsActive && n.CurrentMovementSpeed == 0), 15));
            var trapped = Npcs.Single(n => n.CurrentMovementSpeed == 0);
            var position = trapped.Position;
            Play("wait 19");
            Assert.Equal(position, trapped.Position);
            Play("wait 1.5");
            Assert.NotEqual(0, trapped.CurrentMovementSpeed);
            Assert.Empty(room.GetComponentsInChildren<Vellenia.GMTK23.Inventory.Items.Traps.Colliders.PitTrapCollider>(true));
        }

        [Fact]
        public void StickyGlue_PlacesItsChargesThenIsPaid_EachGlueHalvesOneNpcOnce()
        {
            StartFirstLevel();
            Play("wait 4", "click StickyGlue", Tap(Cell("Room 1", 8, 4)), Tap(Cell("Room 1", 7, 4)), Tap(Cell("Room 1", 6, 4)));
            Assert.Equal(5, Inventory.Coins);
            Play(Tap(Cell("Room 1", 5, 4)));
            Assert.Equal(3, Inventory.Coins);
            Assert.True(Until(() => Npcs.Any(n => n.IsGlued), 15));
            Play("wait 1");
            var glued = Npcs.Where(n => n.IsGlued).ToList();
            Assert.All(glued, n => Assert.Equal(n.CurrentMovementSpeed * 2, 1f + (n.Attributes.Mobility - 5) * 0.1f, 3));
        }

        [Fact]
        public void Freeze_StunsTheTappedNpcFor10SecondsWithItsBar_Earthquake_StunsAllFor5()
        {
            StartFirstLevel();
            Play("wait 6");
            var james = Npc("James");
            Play("click Freeze");
            var screen = Play(Tap(james.Position), "show");
            Assert.Equal(0, james.CurrentMovementSpeed);
            Assert.Contains("FrozenStun", screen);
            Assert.Contains(((Component)james).GetComponentsInChildren<ProgressBar>(), b => b.name == "Stun");
            Play("wait 9.5");
            Assert.Equal(0, james.CurrentMovementSpeed);
            Play("wait 1");
            Assert.Equal(1f, james.CurrentMovementSpeed);
            Play("wait 5", "click Earthquake");
            Assert.All(Npcs.Where(n => n.IsActive), n => Assert.Equal(0, n.CurrentMovementSpeed));
            Play("wait 5.5");
            Assert.All(Npcs.Where(n => n.IsActive), n => Assert.NotEqual(0, n.CurrentMovementSpeed));
        }

        [Fact]
        public void Shock_ResetsThePuzzleOfASolvingNpc_OnANpcNotSolvingNothingIsSpent()
        {
            StartFirstLevel();
            Play("wait 6");
            var coins = Inventory.Coins;
            Play("click Shock");
            Assert.NotNull(Find("Placing Graphic"));
            Play(Tap(Npc("Joseph").Position));
            Assert.Null(Find("Placing Graphic"));
            Assert.Equal(coins, Inventory.Coins);
            var james = Npc("James");
            var room = Find("Room 1").GetComponent<RoomManager>();
            Assert.True(Until(() => james.IsSolvingPuzzle && room.Puzzles.Count == 1, 15));
            var progress = Play("wait 1", "show");
            Assert.Matches("Progress of cell \\(7, 7\\): bar [1-9]\\d/100", progress);
            coins = Inventory.Coins;
            var shocked = Play("click Shock", Tap(james.Position), "show");
            Assert.Contains("Progress of cell (7, 7): bar 0/100", shocked);
            Assert.Equal(coins - 2, Inventory.Coins);
        }

        [Fact]
        public void Tooltip_ShowsTheItemsTooltipDataWhileThePointerIsOverItsButton_AlsoAfterTheHudIsDisabledAndEnabled()
        {
            StartFirstLevel();
            Play("wait 0.1");
            var hud = Service<MvpManager>().Presenter;
            hud.Disable();
            hud.Enable();
            var shown = Play("enter Pit", "show");
            var data = Inventory.TooltipItems.Single(t => t.Title == "Pit");
            Assert.Contains($"Description: \"{data.Description}\"", shown);
            Assert.Contains($"Price: \"{data.Price}\"", shown);
            Assert.DoesNotContain("Description:", Play("exit Pit", "show"));
        }

        [Fact]
        public void Pause_StopsTheGameAndItsSounds_ResumeGoesOn_QuitLeavesForTheMenu()
        {
            StartFirstLevel();
            Play("wait 7");
            var james = (NpcCharacter)Npc("James");
            var paused = Play("key Escape", "show");
            Assert.Equal(GameState.Paused, Service<GameStateManager>().CurrentState);
            Assert.Contains("PausePresenter: shown", paused);
            Assert.False(james.enabled);
            Assert.False(Source("James").isPlaying);
            var position = james.Position;
            Play("wait 2");
            Assert.Equal(position, james.Position);
            Assert.Contains("HudPresenter: shown", Play("click Resume", "show"));
            Assert.True(james.enabled && Source("James").isPlaying);
            Play("key Escape", "click Quit", "wait 0.1");
            Assert.NotNull(Find("Menu Scene"));
            Assert.Equal(GameState.Running, Service<GameStateManager>().CurrentState);
            Play("click Play", "wait 4");
            Assert.True(Until(() => Npcs.Any(n => n.IsWalking), 5));
        }

        [Fact]
        public void GameOver_PlayAgainRestartsTheQueueWithTheFirstLevel()
        {
            LoadScene("GameOver");
            Assert.True(Service<MvpManager>().IsActive<GameOverPresenter>());
            Assert.False(Service<LevelManager>().GameStarted);
            Play("click Play Again", "wait 0.1");
            Assert.NotNull(Find("Level 1(Clone)"));
        }

        [Fact]
        public void Audio_MusicOneShotsRepeatingFxPerNpcStopAllAndPauseWithTheGame()
        {
            LoadScene("Empty");
            var audio = Service<AudioManager>();
            audio.PlayMusic();
            Assert.True(Source("Music").isPlaying);
            var shots = OneShots.Count();
            audio.PlayFX(AudioManager.FXSounds.Click);
            Assert.Equal("Click", OneShots.Last());
            Assert.Equal(shots + 1, OneShots.Count());
            audio.PlayRepeatingFX(AudioManager.FXSounds.PuzzleSolving, "Jennifer");
            Assert.True(audio.IsSoundPlayingForNpc(AudioManager.FXSounds.PuzzleSolving, "Jennifer"));
            Assert.True(Source("Jennifer").loop);
            Assert.False(audio.IsSoundPlayingForNpc(AudioManager.FXSounds.PuzzleSolving, "James"));
            Service<GameStateManager>().PauseGame();
            Assert.False(Source("Jennifer").isPlaying);
            Service<GameStateManager>().ResumeGame();
            Assert.True(audio.IsSoundPlayingForNpc(AudioManager.FXSounds.PuzzleSolving, "Jennifer"));
            Service<Mediator>().Notify(new LevelCleared());
            Assert.Equal("LevelDoorUnlocked", OneShots.Last());
            audio.StopRepeatingFX(AudioManager.FXSounds.PuzzleSolving, "Jennifer");
            Assert.False(Source("Jennifer").isPlaying);
            audio.PlayRepeatingFX(AudioManager.FXSounds.Walking1, "Joseph");
            audio.StopAllSources();
            Assert.False(Source("Joseph").isPlaying);
        }

        [Fact]
        public void Camera_MovesWithTheArrowKeysAndTheEdgeTriggers_CameraPointMovesItToARoom()
        {
            StartFirstLevel();
            var camera = Camera.main.transform;
            Play("hold RightArrow 1");
            Assert.Equal(10f, camera.position.x, 0);
            Play("enter Bottom Edge", "wait 1", "exit Bottom Edge", "wait 1");
            Assert.Equal(0f, camera.position.y, 0);
            var point = Find("Room 2").GetComponent<RoomManager>().CameraPoint;
            var reached = false;
            point.CameraPointReached += (_, _) => reached = true;
            point.MoveCamera(Camera.main);
            Assert.True(Until(() => reached, 10));
            Assert.Equal(point.transform.position.x, camera.position.x);
            Assert.Equal(-10f, camera.position.z);
        }

        [Fact]
        public void NpcStats_ShowNameAndAttributeBarsWhileTheMouseIsOverTheNpc()
        {
            StartFirstLevel();
            Play("wait 7");
            var jasmine = Npc("Jasmine");
            var camera = Camera.main.transform.position;
            var over = Play(FormattableString.Invariant(
                $"point {960 + (jasmine.Position.x - camera.x) * 100:0} {540 + (jasmine.Position.y - camera.y) * 100:0}"), "show");
            Assert.Contains("NPC Jasmine", over);
            Assert.Contains("stats \"Jasmine\" Logic 40/100 Mobility 70/100 Strength 50/100", over);
            Assert.DoesNotContain("stats", Play("point 0 0", "show"));
        }

        [Fact]
        public void SaveData_SavesAndLoadsPersistentPropertiesOfPersistentServices()
        {
            LoadScene("Empty");
            var progress = Service<SampleProgress>();
            var first = new GameObject("Save Data").AddComponent<SaveDataManager>();
            first.LoadAsync();
            progress.Score = 42;
            progress.Stars["Level 1"] = 3;
            Host.SendApplicationFocus(false);
            progress.Score = 0;
            progress.Stars["Level 1"] = 0;
            new GameObject("Loader").AddComponent<SaveDataManager>().LoadAsync();
            Assert.Equal(42, progress.Score);
            Assert.Equal(3, progress.Stars["Level 1"]);
            Assert.Equal(2, progress.Loads);
            first.ResetData();
            ObscuredFilePrefs.LoadPrefs();
            Assert.Equal("{}", ObscuredFilePrefs.Get(nameof(SampleProgress), "{}"));
            progress.Score = 7;
            Host.SendApplicationPause(true);
            Assert.Contains("\"Score\":7", ObscuredFilePrefs.Get(nameof(SampleProgress), "{}"));
        }

        [Fact]
        public void AssetHolders_InstantiateTheirResourcePrefabOnce()
        {
            LoadScene("Empty");
            var music = MusicAssets.i;
            Assert.Same(music, MusicAssets.i);
            Assert.Equal("Music Assets(Clone)", music.name);
            var sfx = SFXAssets.i;
            Assert.Same(sfx, SFXAssets.i);
            Assert.Equal("SFX Assets(Clone)", sfx.name);
        }

        [Fact]
        public void CostMap_IndexedByRowThenColumn_WallsAreClosedAndOtherCellsOpen()
        {
            LoadScene("Empty");
            var room = new GameObject("Test Room");
            room.SetActive(false);
            var manager = room.AddComponent<RoomManager>();
            manager.Grid = room.AddComponent<UnityEngine.Grid>();
            Host.Set(manager, "_width", 7);
            Host.Set(manager, "_height", 4);
            foreach (var (x, y) in new[] { (2, 0), (2, 1), (2, 2), (2, 3) })
            {
                var wall = new GameObject("Wall");
                wall.transform.SetParent(room.transform);
                wall.transform.localPosition = Layout.ConvertToWorld(new Vector2Int(x, y));
                Host.Set(wall.AddComponent<RoomObject>(), "_type", RoomObjectType.Wall);
            }

            room.SetActive(true);
            manager.InitRoom();
            var costs = manager.CostMap;
            Assert.Equal(-1f, costs[3, 2]);
            Assert.Equal(1f, costs[2, 3]);
            Assert.Equal((4, 7), (costs.GetLength(0), costs.GetLength(1)));
        }

        [Fact]
        public void LevelManager_ThrowsWhenNoLevelIsLeft()
        {
            LoadScene("Empty");
            var levels = Service<LevelManager>();
            Service<Mediator>().Notify(new LevelFinished { Won = true });
            levels.RestartQueue();
            LoadScene("Empty");
            levels.GetNextLevel();
            levels.GetNextLevel();
            Assert.Equal("No more levels", Assert.Throws<Exception>(() => levels.GetNextLevel()).Message);
        }

        [Fact]
        public void Inventory_RefusesAnItemPricedAboveTheCoins()
        {
            StartFirstLevel();
            Play("wait 0.1");
            var earthquake = Inventory.Items.Single(i => i.Price == 5);
            Inventory.SetEnergy(4);
            Assert.False(Inventory.TryUseItem(earthquake));
            Assert.Equal(4, Inventory.Coins);
        }
    }
}
