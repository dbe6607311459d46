/*
 * Tests loot containers, the double reward, the dublon chest, messages, HUD markers and
 * interstitials in the Game scene. Loot builds a bare object with a collider and a
 * DropContainerComponent and registers it with the manager, so tests open containers without an
 * enemy or island behind them. Counts reads the backpack counts of a container's items in cell
 * order, and Plus gives the counts expected after the loot is added a number of times. The
 * no-connection branch of video buttons is reached by setting internet reachability to unreachable
 * and setting it back in finally, so one failing assert does not leave later tests offline.
 */
using System.Linq;
using Containers.Controllers;
using Markers;
using Markers.Models;
using Markers.Signals;
using Statistics;
using Survival.Components;
using Survival.Controllers;
using Survival.Signals;
using Survival.Views.UIPanels;
using Survival.Views.UIView;
using Survival.Widgets.UI.Button;
using Survival.Windows;
using Things.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Type = Survival.Controllers.DropContainerManager.Container.ContainerType;

namespace Survival.Tests
{
    /// <summary>Loot containers, the double reward and the dublon chest, messages, HUD markers and interstitials in the
    /// Game scene, and the console feed.</summary>
    public class LootTests
    {
        /// <summary>
        /// Steps three frames after the start so the scene's objects exist before anything is
        /// resolved.
        /// </summary>
        private static DiContainer Game() => Engine.Start(frames: 3);

        /// <summary>A loot container as an enemy's or an island's is made: its object known to the manager.</summary>
        private static GameObject Loot(DiContainer c, string uid, Type type)
        {
            // The collider lets the object, once placed on the DropContainer layer before the
            // camera, be chosen by the action button as in the first test.
            var go = new GameObject(uid, typeof(BoxCollider));
            var component = go.AddComponent<DropContainerComponent>();
            component.Uid = uid;
            component.Type = type;
            // Registering the object lets the manager open it and track it as Current.
            c.Resolve<DropContainerManager>().CreateContainer(go);
            return go;
        }

        private static void Click(Component view, string button)
        {
            view.GetComponentsInChildren<UISimpleButton>(true).First(b => b.name == button).OnPointerClick(null);
            EngineLoop.Step(1);
        }

        /// <summary>
        /// Counts by a ThingType built from the uid string, so the item need not be held already.
        /// </summary>
        private static int Count(DiContainer c, string item) => c.Resolve<StackContainer>().Count(new ThingType(item));

        /// <summary>
        /// Keeps the order of the loot's cells, so index i of the result matches cell i used by
        /// Plus.
        /// </summary>
        private static int[] Counts(DiContainer c, DropContainerManager.Container loot) =>
            loot.ItemsToDrop.Cells.Select(cell => Count(c, cell.Thing.Uid.Uid)).ToArray();

        /// <summary>The backpack's counts of the loot's items, plus times the loot.</summary>
        private static int[] Plus(int[] before, DropContainerManager.Container loot, int times) =>
            before.Select((count, i) => count + times * loot.ItemsToDrop.Cells[i].Quantity).ToArray();

        [Fact]
        public void TakeAllMovesAnEnemysLootIntoTheBackpackAndRemovesTheContainer()
        {
            var c = Game();
            var go = Loot(c, "Zombie", Type.Enemy);
            var eye = Camera.main.transform;
            // The layer and a spot one unit before the camera make the action button target this
            // container; the frame lets that target be found.
            go.layer = LayerMask.NameToLayer("DropContainer");
            go.transform.position = eye.position + eye.forward;
            EngineLoop.Step(1);
            var action = Object.FindObjectOfType<UIHudControlsPanel>().GetComponentsInChildren<UIAudioButton>(true).Single(b => b.name == "actionButton");
            // A press followed by a release counts as one tap on the action button.
            action.OnPointerDown(null);
            action.OnPointerUp(null);
            EngineLoop.Step(1);
            var loot = c.Resolve<DropContainerManager>().Current;
            var before = Counts(c, loot);
            // The zombie's loot rolls two cells.
            Assert.Equal(2, loot.ItemsToDrop.Cells.Length);

            Click(c.Resolve<UIDropContainerPanel>(), "onTakeAll");

            Assert.Equal(Plus(before, loot, 1), Counts(c, loot));
            // Taking all removes the component from the object and adds one to the per-uid loot
            // statistic.
            Assert.Null(go.GetComponent<DropContainerComponent>());
            Assert.Equal(1, c.Resolve<StatisticsManager>().GetLocalEntry("player.loot.Zombie").Total);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ALootTableGivesAtMostTheEntriesItListsAndARollOnTrashGivesNothing()
        {
            var c = Game();
            var manager = c.Resolve<DropContainerManager>();
            var shark = c.Resolve<Models.DropContainers>().Get("Shark").OpenedContainer;
            // Opening runs on another thread with a five-second wait; Wait returns false on
            // time-out, so a roll that never ends gives -1 and fails the assert instead of hanging
            // the run.
            int Cells() => System.Threading.Tasks.Task.Run(() => manager.OpenContainer(Loot(c, "Shark", Type.Enemy)))
                .Wait(5000) ? manager.Current.ItemsToDrop.Cells.Length : -1; // -1: the roll never ends

            // Three common rolls are asked for, but the table lists only two entries, so two cells
            // is the most it may give.
            shark.MinCommon = shark.MaxCommon = 3; // two entries listed
            Assert.Equal(2, Cells());

            shark.MinCommon = shark.MaxCommon = 1;
            // A single roll on a table holding only trash must give no cell at all.
            shark.Items = new System.Collections.Generic.List<Models.ItemEntry> { new Models.ItemEntry { Name = "Trash" } };
            Assert.Equal(0, Cells());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AnOpenBoxDoublesByVideoElseGivesItsItemsOnceOrKeepsThemWithoutInternet()
        {
            var c = Game();
            var manager = c.Resolve<DropContainerManager>();
            var rewards = c.Resolve<UIDoubleRewardView>();
            // Opens a new open box, records counts, takes all, and requires the double-reward view
            // to show; Current is returned so the rolled items stay known after the take.
            DropContainerManager.Container TakeAll(out int[] before)
            {
                manager.OpenContainer(Loot(c, "Box", Type.StorageOpen));
                before = Counts(c, manager.Current);
                Click(c.Resolve<UIDropContainerPanel>(), "onTakeAll");
                Assert.True(rewards.gameObject.activeSelf);
                return manager.Current;
            }

            var loot = TakeAll(out var counts);
            // The video doubles the reward, so each count rises by twice the cell's quantity and
            // the view closes.
            Click(rewards, "videoButton");
            Assert.Equal(Plus(counts, loot, 2), Counts(c, loot));
            Assert.False(rewards.gameObject.activeSelf);

            loot = TakeAll(out counts);
            // Closing without the video gives each item once.
            Click(rewards, "closeButtons");
            Assert.Equal(Plus(counts, loot, 1), Counts(c, loot));

            // Offline, the video button adds nothing and raises the attention alert instead.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                loot = TakeAll(out counts);
                Click(rewards, "videoButton");
                Assert.Equal(counts, Counts(c, loot));
                Assert.True(c.Resolve<UIAlertAttentionPopup>().gameObject.activeSelf);
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        [Fact]
        public void AClosedChestBreaksByVideoThenOpensAndStaysClosedWithoutInternet()
        {
            var c = Game();
            var manager = c.Resolve<DropContainerManager>();
            var chest = Loot(c, "Chest", Type.StorageClose);

            // Offline, breaking the closed chest keeps it closed, hides its panel behind the alert
            // and, after the alert's ok, leaves one open window.
            Application.internetReachability = NetworkReachability.NotReachable;
            manager.OpenContainer(chest);
            Click(c.Resolve<UIDropContainerClosedPanel>(), "onBreak");
            Assert.Equal(Type.StorageClose, manager.Current.Type);
            var alert = c.Resolve<UIAlertAttentionPopup>();
            Assert.True(alert.gameObject.activeSelf);
            Assert.False(c.Resolve<UIDropContainerClosedPanel>().gameObject.activeInHierarchy);
            Click(alert, "okButton");
            Assert.Equal(1, c.Resolve<Acme.Gui.Controllers.WindowsController>().OpenWindows());
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

            // Online, breaking the same chest turns it into an open one and shows the open-loot
            // panel.
            manager.OpenContainer(chest);
            Click(c.Resolve<UIDropContainerClosedPanel>(), "onBreak");
            Assert.Equal(Type.StorageOpen, manager.Current.Type);
            Assert.True(c.Resolve<UIDropContainerPanel>().gameObject.activeInHierarchy);
        }

        [Fact]
        public void TheDublonChestFloatsInOpensWhenPickedUpPaysByVideoAndSplashesTheSum()
        {
            var c = Game();
            var player = c.Resolve<SaveGameManager>().GetPlayer();
            var before = player.Dublon;
            var view = c.Resolve<UIDublonChestOpenView>();
            void PickUpAChest()
            {
                PickableComponent chest = null;
                // Polls up to 600 times, thirty frames each, for an active dublon chest; if none
                // shows, chest stays null and the next lines throw.
                for (var i = 0; i < 600 && chest == null; i++)
                {
                    EngineLoop.Step(30);
                    chest = Object.FindObjectsOfType<PickableComponent>().FirstOrDefault(p => p.Uid == "DublonStatic" && p.gameObject.activeSelf);
                }
                var eye = Camera.main.transform;
                // The chest is moved one and a half units before the camera so the action button
                // can pick it up.
                chest.transform.position = eye.position + eye.forward * 1.5f;
                EngineLoop.Step(1);
                var action = Object.FindObjectOfType<UIHudControlsPanel>().GetComponentsInChildren<UIAudioButton>(true).Single(b => b.name == "actionButton");
                action.OnPointerDown(null);
                action.OnPointerUp(null);
                EngineLoop.Step(1);
                Assert.True(view.gameObject.activeInHierarchy);
            }
            Object.FindObjectOfType<Views.Movement>().Pitch(-40f, 90f); // the player looks down at the sea

            // Without connection the chest closes under the alert, once.
            PickUpAChest();
            Application.internetReachability = NetworkReachability.NotReachable;
            // finally restores reachability even if the click throws.
            try { Click(view, "video"); }
            finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
            Assert.False(view.gameObject.activeSelf);
            Assert.True(c.Resolve<UIAlertAttentionPopup>().gameObject.activeSelf);
            // Two windows count as open while the alert stands, and no dublons were paid.
            Assert.Equal(2, c.Resolve<Acme.Gui.Controllers.WindowsController>().OpenWindows());
            Assert.Equal(before, player.Dublon);
            Click(c.Resolve<UIAlertAttentionPopup>(), "okButton");

            // Online this time, the video pays out.
            PickUpAChest();
            Click(view, "video");

            var paid = player.Dublon - before;
            // The payout lies between 10 and 99, and the collected-dublon statistic must equal it.
            Assert.InRange(paid, 10, 99);
            Assert.Equal(paid, c.Resolve<StatisticsManager>().GetLocalEntry("player.collected.dublon").Total);
            var dublon = c.Resolve<Acme.Localization.Controllers.LocalizationManager>().Get("Dublon", "Name");
            // The splash shows the sum and the localized name; a payout of 25 shows "+25 "
            // followed by that name.
            Assert.Equal($"+{paid} {dublon}", Object.FindObjectOfType<Views.PrimitiveView.SplashView>(true)
                .GetComponentsInChildren<Text>(true).First(t => t.name == "itemTitle").text);
        }

        [Fact]
        public void MessagesShowTheirLocalizedText()
        {
            // The first run only creates the save that the later launch starts from.
            Game();
            var c = Engine.Start(fresh: false); // a later launch: no tutorial hint holds the text message
            var events = Object.FindObjectOfType<Views.EventsMessage.EventsMessageView>();
            // A timer message shows its English text in the first text field.
            c.Resolve<EventMessage>().Fire("FishingSucces", EventMessageType.Timer);
            Assert.Equal("A fish is caught!", events.GetComponentsInChildren<Text>(true).First(t => t.name == "text1").text);

            // A message is fired by its localization key with no arguments; two frames let the
            // text view show it.
            c.Resolve<ShowMessage>().Fire("EventMessage.HookingNotSucces", new object[0]);
            EngineLoop.Step(2);
            var text = Object.FindObjectOfType<Views.TextMessage.UITextMessage>().GetComponentInChildren<TMPro.TMP_Text>(true);
            Assert.Equal(c.Resolve<Acme.Localization.Controllers.LocalizationManager>().Get("EventMessage.HookingNotSucces"), text.text);

            // Adding three wood writes "+3 " and the localized wood name to the console; ten
            // frames let the feed show it.
            c.Resolve<AddItemMessage>().Fire(new ThingType("Wood"), 3);
            EngineLoop.Step(10);
            var console = Object.FindObjectOfType<Views.UIConsoleView>();
            Assert.Contains(console.GetComponentsInChildren<Text>(true), t => t.text == "+3 " + c.Resolve<Acme.Localization.Controllers.LocalizationManager>().Get("Wood.Name"));
        }

        [Fact]
        public void ATimedMessageShowsForItsTimeAndANewerOneKeepsItsOwnTime()
        {
            var c = Game();
            var events = Object.FindObjectOfType<Views.EventsMessage.EventsMessageView>();
            // The private canvas group is read by reflection because its alpha is what shows or
            // hides the message.
            var group = (CanvasGroup)events.GetType().GetField("_canvasGroup",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(events);
            var message = c.Resolve<EventMessage>();
            message.Fire("SharkDestroy", EventMessageType.Timer);
            EngineLoop.Step(30 * 4); // its three seconds, then it fades
            Assert.Equal(0f, group.alpha);

            message.Fire("FishingSucces", EventMessageType.Timer); // the next one shows again
            // Two seconds into a new message it is fully visible again.
            EngineLoop.Step(30 * 2);
            Assert.Equal(1f, group.alpha);
            // Timeline: the first message fires at second 0 and would end at 3; this one fires at
            // 2, is still visible at 4, and is hidden by 6, after its own three seconds.
            message.Fire("SharkDestroy", EventMessageType.Timer); // a newer one is not hidden when the older one's time is up
            EngineLoop.Step(30 * 2);
            Assert.Equal(1f, group.alpha);
            Assert.Equal("The shark destroyed a part of the raft", events.GetComponentsInChildren<Text>(true).First(t => t.name == "text1").text);
            EngineLoop.Step(30 * 2);
            Assert.Equal(0f, group.alpha);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AMarkerListenedForAppearsOnTheHudAndGoesWhenUnlistened()
        {
            var c = Game();
            var view = c.Resolve<UIHudMarkerView>();
            // Existing panels are noted so the new one can be found by difference.
            var before = view.GetComponentsInChildren<UIMarkerPanel>(true);
            var tapped = false;
            // The tap callback sets a flag, so the test can see that tapping the panel reaches the
            // marker.
            var marker = new Marker("Test", "icon_loot_01", new Vector3(0, 1, 10), Color.white, Color.white, () => tapped = true);

            c.Resolve<ListenMarker>().Fire(marker);
            EngineLoop.Step(2);
            // Assert.Single fails unless exactly one panel was added.
            var panel = Assert.Single(view.GetComponentsInChildren<UIMarkerPanel>(true).Except(before));
            Assert.True(panel.gameObject.activeSelf);
            panel.GetComponent<UISimpleButton>().OnPointerClick(null);
            Assert.True(tapped);

            c.Resolve<UnlistenMarker>().Fire(marker);
            EngineLoop.Step(1);
            // After unlistening, the panel set must equal the starting set, in the same order.
            Assert.Equal(before, view.GetComponentsInChildren<UIMarkerPanel>(true));
        }

        [Fact]
        public void ClosingTheBackpackShowsAnInterstitialOnTheSecondCloseOfAStartedGameOnly()
        {
            var c = Game();
            // Interstitials are counted by their impression events in the analytics log.
            int Shown() => Acme.Analytics.AnalyticsManager.Events.Count(e => e.Name == "ad.impression.interstitial");
            var first = Shown();
            void OpenAndClose()
            {
                Object.FindObjectOfType<UIHudControlsPanel>().GetComponentsInChildren<UIAudioButton>(true)
                    .First(b => b.name == "backpackButton").Click();
                EngineLoop.Step(1);
                Click(c.Resolve<Views.UIBackpackView>(), "close");
            }

            // Before the game-start statistic is raised, no close shows an interstitial.
            OpenAndClose();
            OpenAndClose();
            Assert.Equal(first, Shown());

            // Raising the statistic marks a started game; then only the second close shows an
            // interstitial, and the third shows none.
            c.Resolve<Statistics.Signals.StatisticsInc>().Fire("player.gameStart");
            OpenAndClose();
            Assert.Equal(first, Shown());
            OpenAndClose();
            Assert.Equal(first + 1, Shown());
            OpenAndClose();
            Assert.Equal(first + 1, Shown());
        }
    }
}
