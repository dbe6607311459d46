/*
 * Plays the building and station features through the running game. Each test drives it as a
 * player would: it fills belt or backpack cells, turns the player to look at a point and presses
 * HUD or panel buttons, with EngineLoop.Step running frames in between. Get, Backpack and Belt
 * resolve from the container in _c, which Start sets and Restart swaps for the new Game scene's.
 * The checks read the scene's constructions, inventory counts, the stations' storages and data
 * entries, and, after Restart, what the save brought back.
 */
using System.Linq;
using Construct;
using Construct.Model;
using Containers;
using Survival.Components;
using Survival.Controllers;
using Survival.Models;
using Survival.Views.Panels;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using Things.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Survival.Tests
{
    /// <summary>Building (the Build activity and its preview, the builder's save, the axe) and stations.</summary>
    public class BuildingTests
    {
        /// <summary>
        /// Start and Restart set this; Get, Backpack and Belt resolve from whatever it holds at the
        /// moment of the call.
        /// </summary>
        private DiContainer _c;

        private void Start() => _c = Engine.Start(frames: 5);

        /// <summary>The game goes to the Game scene again, as it does coming back from elsewhere.</summary>
        private void Restart()
        {
            Get<LoadLevelManager.LevelManager>().LoadScene("Game");
            EngineLoop.Step(5);
            // Each SceneContext builds its own container in Awake, so the one found after the load
            // replaces the container of the scene that was left.
            _c = Object.FindObjectOfType<SceneContext>().Container;
        }

        private T Get<T>() => _c.Resolve<T>();

        private IStorage Backpack => _c.ResolveId<IStorage>("backpack");

        private IStorage Belt => _c.ResolveId<IStorage>("belt");

        /// <summary>
        /// Example: 3 Wood in one backpack cell and 2 in a belt cell give 5; a uid found in no cell
        /// gives 0.
        /// </summary>
        private int Count(string uid) => Backpack.Cells.Concat(Belt.Cells).Where(c => c.Contains(uid)).Sum(c => c.Quantity);

        /// <summary>
        /// This searches the scene rather than the container, so it also finds constructions a
        /// restarted scene loaded from the save.
        /// </summary>
        private static ConstructionInstance[] Built(string element) =>
            Object.FindObjectsOfType<ConstructionInstance>().Where(i => i.Element == element).ToArray();

        /// <summary>Puts the item in the belt's first cell and taps that cell.</summary>
        private void Hold(string uid, int amount = 1)
        {
            // Whatever belt cell 0 held is overwritten. The tap on the HUD's matching display cell
            // makes the item the held one, and two frames run before the caller looks or presses.
            Belt.Cells[0].Set(Get<Items>().Get(uid), amount, 0);
            Object.FindObjectOfType<UIHudBeltPanel>().GetComponentInChildren<UIDragContainerDisplay>().Cells[0].OnPointerClick(null);
            EngineLoop.Step(2);
        }

        /// <summary>The player stands with the eyes at the eye and turns to look at the point.</summary>
        private static void Look(Vector3 eye, Vector3 at)
        {
            var player = Object.FindObjectOfType<Survival.Views.Movement>();
            // Worked numbers: from eye (2, 1.6, 1) to (3, 0, 1), d is (1, -1.6, 0). The yaw is
            // then Atan2(1, 0) = 90 degrees and the pitch is Atan2(-1.6, 1), about -58 degrees.
            var d = at - eye;
            player.SetPosition(eye);
            player.Yaw(0f, 0f);
            player.Yaw(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 360f);
            player.Pitch(0f, 0f);
            player.Pitch(Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg, 90f);
            EngineLoop.Step(2);
        }

        /// <summary>Presses and lets go of the HUD's action button.</summary>
        private static void Action(int frames = 2)
        {
            var button = Object.FindObjectOfType<Survival.Views.UIView.UIHudControlsPanel>().transform.Find("actionButton").GetComponent<UIAudioButton>();
            // Down and up are separate events with the given number of frames run after each. The
            // axe tests pass 30 for each strike.
            button.OnPointerDown(new PointerEventData(EventSystem.current));
            EngineLoop.Step(frames);
            button.OnPointerUp(new PointerEventData(EventSystem.current));
            EngineLoop.Step(frames);
        }

        /// <summary>
        /// This is the name of the material on the builder preview's first mesh renderer. The tests
        /// expect "right" where the construction can go and "wrong" where it cannot.
        /// </summary>
        private static string PreviewMaterial =>
            Object.FindObjectOfType<BuilderPreview>().GetComponentInChildren<MeshRenderer>().material.name;

        /// <summary>Builds the station's construction in the middle of the raft's floor at the place.</summary>
        private UIStationComponent Station(string element, Vector3 at) =>
            Get<Builder>().Create(Get<Constructions>().Find(element), Air.Center, at, Quaternion.identity).GetComponent<UIStationComponent>();

        /// <summary>Looks at the station from a step away and presses the action button: its window opens.</summary>
        private StationInstance Open(UIStationComponent station)
        {
            // Worked numbers: the eye ends 1.2 above the station and 1 behind it on z, looking at
            // a point 0.3 above it. So d is (0, -0.9, 1), giving yaw 0 and a pitch of about -42
            // degrees.
            var at = station.transform.position + Vector3.up * 0.3f;
            Look(at + new Vector3(0f, 0.9f, -1f), at);
            Action();
            // The station whose window the press opened is taken from the station manager, not
            // from the component passed in.
            return Get<StationManager>().Current;
        }

        /// <summary>Drags the backpack's cell onto the station's cell (the cells' drag start and drop).</summary>
        private void Drag(int from, IStorage to, int index)
        {
            // A click on the backpack cell followed by a drag onto the target cell moves the
            // stack. The campfire test sees all 3 fish arrive this way.
            Get<SelectionManager>().OnClick(from, Backpack);
            Get<SelectionManager>().OnDrag(index, to);
        }

        private static T Panel<T>() where T : Component => Object.FindObjectOfType<T>();

        /// <summary>
        /// Each button is found by its child's name under the panel; the collect buttons are named
        /// "advertise".
        /// </summary>
        private static void Click(Component panel, string button) =>
            panel.transform.Find(button).GetComponent<UISimpleButton>().OnPointerClick(null);

        /// <summary>
        /// Video buttons are UIBlinkButton, not UISimpleButton, so they need their own finder.
        /// </summary>
        private static void Video(Component panel, string button) =>
            panel.transform.Find(button).GetComponent<UIBlinkButton>().OnPointerClick(null);

        [Fact]
        public void A_foundation_placed_beside_the_raft_is_built_saved_and_comes_back()
        {
            Start();
            // Two are held so that a count of 1 after the press shows exactly one was used.
            Hold("ThatchFoundation", 2);
            // A raft floor stands at (2, 0, 1), so the free spot at x = 3 has a floor beside it.
            Look(new Vector3(2f, 1.6f, 1f), new Vector3(3f, 0f, 1f));
            Assert.Equal("right", PreviewMaterial);

            Action();

            var built = Assert.Single(Built("ThatchFoundation"), i => i.transform.position == new Vector3(3f, 0f, 1f));
            Assert.Equal(1, Count("ThatchFoundation"));
            // The builder's saved data holds 10 sections, as many as the foundations now standing
            // (9 + 1).
            Assert.Equal(10, Get<Acme.Cloud.DataService.Interfaces.IDataService>().GetObject<BuilderJson>("Builder.Data").Sections.Count);

            Restart();
            // The foundation comes back with the same uid and place. The count of 10 shows the
            // reload added no extra floor.
            Assert.Single(Built("ThatchFoundation"), i => i.Uid == built.Uid && i.transform.position == new Vector3(3f, 0f, 1f));
            Assert.Equal(10, Built("ThatchFoundation").Length);
        }

        [Fact]
        public void A_construction_goes_only_where_it_fits()
        {
            Start();
            Hold("ThatchFoundation");
            // The two spots fail for different reasons. (2, 0, 1) is taken by a raft floor, and
            // (4, 0, 1) has no floor next to it because (3, 0, 1) is empty in this test.
            Look(new Vector3(1f, 1.6f, 1f), new Vector3(2f, 0f, 1f)); // a floor of the raft is there
            Assert.Equal("wrong", PreviewMaterial);
            Look(new Vector3(2f, 1.6f, 1f), new Vector3(4f, 0f, 1f)); // nothing beside it holds it
            Assert.Equal("wrong", PreviewMaterial);

            Action();

            // The press at a wrong spot builds and uses nothing: 9 floors stand, the one held
            // foundation remains, and nothing is left selected in the stack container.
            Assert.Equal(9, Built("ThatchFoundation").Length);
            Assert.Equal(1, Count("ThatchFoundation"));
            Assert.Null(Get<Containers.Controllers.StackContainer>().Selected());
        }

        [Fact]
        public void Three_axe_hits_tear_a_construction_down_and_refund_half_its_recipe()
        {
            Start();
            Hold("ThatchFoundation");
            Look(new Vector3(2f, 1.6f, 1f), new Vector3(3f, 0f, 1f));
            Action();
            // The foundation built just before is the target; the axe aims just under its top at y
            // = -0.1.
            Hold("StoneAxe");
            Look(new Vector3(2f, 1.6f, 1f), new Vector3(3f, -0.1f, 1f));
            // These counts are read before the hits so the refund is checked as a difference,
            // whatever the inventory started with.
            int wood = Count("Wood"), leaf = Count("Leaf");

            Action(30);
            Action(30);
            // After two hits the floor still stands; only the third tears it down.
            Assert.Equal(10, Built("ThatchFoundation").Length);
            Action(30);

            Assert.Equal(9, Built("ThatchFoundation").Length);
            Assert.Equal(wood + 1, Count("Wood")); // half of 2, rounded up
            Assert.Equal(leaf + 1, Count("Leaf"));
        }

        [Fact]
        public void An_axe_strikes_only_once_its_draw_is_over()
        {
            Start();
            Hold("ThatchFoundation");
            Look(new Vector3(2f, 1.6f, 1f), new Vector3(3f, 0f, 1f));
            Action();
            EngineLoop.Step(30); // the game has run longer than the draw
            // The length is changed before the axe is held, so it governs the draw that starts
            // when the axe is taken up.
            Object.FindObjectOfType<Survival.Drawers.ArmsDrawer>().GetComponentInChildren<Animation>()["Draw"].length = 1f;
            Hold("StoneAxe");
            Look(new Vector3(2f, 1.6f, 1f), new Vector3(3f, -0.1f, 1f));

            // The three presses, four frames each, come while the draw is still running, so no hit
            // counts. After 30 more frames, the same three presses tear one floor down.
            Action(); Action(); Action();
            Assert.Equal(10, Built("ThatchFoundation").Length);
            EngineLoop.Step(30);
            Action(); Action(); Action();
            Assert.Equal(9, Built("ThatchFoundation").Length);
        }

        [Fact]
        public void Tearing_down_a_floor_takes_what_it_alone_held_but_never_the_last_floor()
        {
            Start();
            var builder = Get<Builder>();
            // This foundation at (3, 0, 1) rests only on the raft floor at (2, 0, 1).
            builder.Create(Get<Constructions>().Find("ThatchFoundation"), Air.Ground, new Vector3(3f, 0f, 1f), Quaternion.identity);
            var fire = Station("Bonfire", new Vector3(0f, 0f, 0f));
            var edge = Built("ThatchFoundation").Single(i => i.transform.position == new Vector3(2f, 0f, 1f));

            // Removing the floor at (2, 0, 1) also takes the one beyond it. Removing the floor at
            // the origin takes the bonfire standing there and its station record.
            Assert.True(builder.RemoveObject(edge.Uid));
            Assert.True(builder.RemoveObject(Built("ThatchFoundation").Single(i => i.transform.position == Vector3.zero).Uid));
            // Dependents are checked only after a frame has run.
            EngineLoop.Step(1);
            Assert.DoesNotContain(Built("ThatchFoundation"), i => i.transform.position.x > 2f);
            Assert.Empty(Built("Bonfire"));
            Assert.Null(Get<StationManager>().FindInstance(fire.Uid));

            // Every remaining floor is asked to go, yet one stays, because the last floor is never
            // removed.
            foreach (var floor in Built("ThatchFoundation")) builder.RemoveObject(floor.Uid);
            EngineLoop.Step(1);
            Assert.Single(Built("ThatchFoundation"));
        }

        [Fact]
        public void A_campfire_cooks_what_is_put_in_and_collect_moves_it_into_the_inventory_unless_full()
        {
            Start();
            var campfire = Open(Station("Bonfire", new Vector3(1f, 0f, 1f)));
            // The construction is a Bonfire, while its station instance is named Campfire.
            Assert.Equal("Campfire", campfire.Name);
            var panel = Panel<UIManufacturePanel>();
            Assert.True(panel.gameObject.activeInHierarchy);
            // A recipe is picked in the panel's grid before any fish goes in.
            panel.transform.Find("gridReciepts").GetComponentInChildren<UIRecipieCell>().OnPointerClick(null);
            Backpack.Cells[0].Set(Get<Items>().Get("FishFresh"), 3, 0);
            Drag(0, campfire.StorageInput, 0);
            Assert.Equal(3, campfire.StorageInput.Cells[0].Quantity);

            EngineLoop.Step(40); // the campfire's clock starts
            System.Threading.Thread.Sleep(3100); // a fish takes 3 s during the tutorial
            EngineLoop.Step(40);
            // Only one of the three fish is cooked in the wait of just over 3 s. So 2 stay in the
            // input and the fried fish lies in the output's first cell.
            Assert.Equal(2, campfire.StorageInput.Cells[0].Quantity);
            Assert.True(campfire.StorageOutput.Cells[0].Contains("FishFried"));

            // Every backpack and belt cell gets a full stack of 20 wood, so the first collect has
            // nowhere to put the fish. Emptying one backpack cell lets the second collect move it.
            foreach (var cell in Backpack.Cells.Concat(Belt.Cells)) cell.Set(Get<Items>().Get("Wood"), 20, 0);
            Click(panel, "advertise");
            Assert.Equal(0, Count("FishFried"));
            Backpack.Cells[0].Reset();
            Click(panel, "advertise");
            Assert.Equal(1, Count("FishFried"));
            Assert.True(campfire.StorageOutput.Cells[0].IsEmpty());
        }

        [Fact]
        public void A_collector_catches_debris_and_collect_takes_it_from_the_open_cells_only_an_extra_cell_opens_by_video_with_a_connection()
        {
            Start();
            var collector = Station("Collector", new Vector3(1f, 0f, 1f));
            var station = Get<StationManager>().FindInstance(collector.Uid);
            // Cells 0, 1 and 3 are filled by hand, leaving cell 2 for the caught debris.
            station.StorageOutput.Cells[0].Set(Get<Items>().Get("Stone"), 1, 0);
            station.StorageOutput.Cells[1].Set(Get<Items>().Get("Rope"), 1, 0);
            station.StorageOutput.Cells[3].Set(Get<Items>().Get("Leaf"), 1, 0);
            PickableComponent planks = null;
            // Up to 600 rounds of 30 frames wait for floating planks to appear. If none do, planks
            // stays null and the move below throws.
            for (var i = 0; i < 600 && planks == null; i++)
            {
                EngineLoop.Step(30);
                planks = Object.FindObjectsOfType<PickableComponent>().FirstOrDefault(p => p.Uid == "Planks" && p.gameObject.activeSelf);
            }
            planks.transform.position = collector.transform.position + new Vector3(0f, 0f, 2f); // upstream of the collector
            EngineLoop.Step(90);
            // Caught debris is switched off rather than removed.
            Assert.False(planks.gameObject.activeSelf);

            Open(collector);
            var panel = Panel<UICollectorPanel>();
            int caught = station.StorageOutput.Cells[2].Quantity, wood = Count("Wood");
            Assert.True(station.StorageOutput.Cells[2].Contains("Wood")); // the first locked cell
            // Collect empties the open cells 0 and 1 but not cell 2, so no wood reaches the
            // inventory yet.
            Click(panel, "advertise");
            Assert.True(station.StorageOutput.Cells[0].IsEmpty() && station.StorageOutput.Cells[1].IsEmpty());
            Assert.Equal(wood, Count("Wood"));

            // Each change of reachability is followed by 70 frames before the panel's no-internet
            // marker is read or the video button pressed.
            Application.internetReachability = NetworkReachability.NotReachable;
            EngineLoop.Step(70);
            Assert.True(panel.transform.Find("noInternet0").gameObject.activeSelf);
            Video(panel, "video0");
            // Without a connection the video opens nothing, so Cell0 stays 0.
            Assert.Equal(0, station.Data.Single(e => e.Key == "Cell0").Value);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            EngineLoop.Step(70);
            Video(panel, "video0");
            // One video opens one cell. Cell0 becomes 1 while Cell1 stays 0, so the next collect
            // takes the wood in cell 2 but leaves the leaf in cell 3.
            Assert.Equal(1, station.Data.Single(e => e.Key == "Cell0").Value);
            Assert.Equal(0, station.Data.Single(e => e.Key == "Cell1").Value);
            Click(panel, "advertise");
            Assert.Equal(wood + caught, Count("Wood"));
            Assert.True(station.StorageOutput.Cells[3].Contains("Leaf"));

            Restart();
            // The opened cell is saved. After the reload Cell0 is still 1, and the panel hides the
            // first video button and shows the second.
            Assert.Equal(1, Get<StationManager>().FindInstance(collector.Uid).Data.Single(e => e.Key == "Cell0").Value);
            Open(Object.FindObjectsOfType<UIStationComponent>().Single(c => c.Station == "Collector"));
            EngineLoop.Step(70);
            Assert.False(Panel<UICollectorPanel>().transform.Find("video0").gameObject.activeSelf);
            Assert.True(Panel<UICollectorPanel>().transform.Find("video1").gameObject.activeSelf);
        }

        [Fact]
        public void A_rain_catcher_and_a_collector_make_every_craft_the_time_away_allows_up_to_the_stack()
        {
            Start();
            var catcher = Open(Station("RainCatcher", new Vector3(0f, 0f, 0f)));
            // Opening the station also records an analytics event named player.station.open with
            // the station's name.
            Assert.Contains(Acme.Analytics.AnalyticsManager.Events, e => e.Name == "player.station.open" && Equals(e.Parameters["name"], "RainCatcher"));
            Away(catcher, 6); // a water every 120 s, 5 to a stack
            // Six crafts' worth of time gives only 5 water, the stack's limit. The collector's
            // stack of 20 lets all 6 wood come.
            Assert.Equal(5, catcher.StorageOutput.Cells[0].Quantity);
            // The catcher's window is shut through the backpack view's close button before the
            // next station is opened.
            Click(Panel<Survival.Views.UIBackpackView>(), "close");

            var collector = Open(Station("Collector", new Vector3(1f, 0f, 1f)));
            Away(collector, 6); // a wood every 120 s, 20 to a stack
            Assert.Equal(6, collector.StorageOutput.Cells.Where(c => c.Contains("Wood")).Sum(c => c.Quantity));
        }

        /// <summary>The open station's clock starts, then reads as if the player had been away for the crafts' time.</summary>
        private static void Away(StationInstance station, int crafts)
        {
            EngineLoop.Step(40);
            // Example: for 6 crafts of 120 s, Timestamp goes back 6 × 120 + 10 = 730, so the sixth
            // craft ends with 10 to spare. The frames run afterwards let the station catch up.
            station.Data.Single(e => e.Key == "Timestamp").Value -= crafts * station.Recipes[0].Duration + 10;
            EngineLoop.Step(40);
        }

        [Fact]
        public void A_chest_keeps_what_is_put_in_and_opens_an_extra_cell_by_video_only_with_a_connection()
        {
            Start();
            Station("RainCatcher", new Vector3(0f, 0f, 0f)); // a station without an input before the chest
            var chest = Open(Station("Chest", new Vector3(1f, 0f, 1f)));
            Backpack.Cells[0].Set(Get<Items>().Get("Wood"), 5, 0);
            // The wood goes into the chest's input cell 2.
            Drag(0, chest.StorageInput, 2);
            // The builder now reports wood as kept in a chest.
            Assert.True(Get<Builder>().IsItemInChest("Wood"));

            Application.internetReachability = NetworkReachability.NotReachable;
            Video(Panel<UIChestPanel>(), "video0");
            Assert.Equal(0, chest.Data.Single(e => e.Key == "Cell0").Value);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // As with the collector, the video opens cell 0 only when the network is reachable,
            // and its button is hidden afterwards.
            Video(Panel<UIChestPanel>(), "video0");
            Assert.Equal(1, chest.Data.Single(e => e.Key == "Cell0").Value);
            Assert.False(Panel<UIChestPanel>().transform.Find("video0").gameObject.activeSelf);

            Restart();
            // The chest is looked up again by uid, since the instance held before belonged to the
            // scene that was left.
            chest = Get<StationManager>().FindInstance(chest.Uid);
            // The wood, its amount of 5 and the opened cell all come back in the same place.
            Assert.True(chest.StorageInput.Cells[2].Contains("Wood"));
            Assert.Equal(5, chest.StorageInput.Cells[2].Quantity);
            Assert.Equal(1, chest.Data.Single(e => e.Key == "Cell0").Value);
        }

        [Fact]
        public void The_christmas_tree_takes_toys_and_gives_gifts()
        {
            Start();
            var tree = Open(Station("ChristmasTree", new Vector3(1f, 0f, 1f)));
            Backpack.Cells[0].Set(Get<Items>().Get("ChristmasToyRed"), 1, 0);
            Backpack.Cells[1].Set(Get<Items>().Get("ChristmasToyStar"), 1, 0);
            // The star decoration on the tree starts hidden and shows once the star toy is in the
            // input.
            var star = Object.FindObjectOfType<ChristmasTreeView>().transform.Find("ChristmasToyStarOnTree").gameObject;
            Assert.False(star.activeSelf);
            Drag(0, tree.StorageInput, 0);
            Drag(1, tree.StorageInput, 1);
            Assert.True(star.activeSelf);
            // Dublons are read first so that the win can be checked as a difference.
            int dublons = Get<SaveGameManager>().GetPlayer().Dublon;

            Click(Panel<UIChristmasPanel>(), "advertise");
            // The collect turns the toys into a gift in output cell 0 and empties the input.
            var gift = tree.StorageOutput.Cells[0].Thing.Uid.Uid;
            int amount = tree.StorageOutput.Cells[0].Quantity, before = Count(gift);
            Assert.True(tree.StorageInput.Cells.All(c => c.IsEmpty()));
            Video(Panel<UIChristmasPanel>(), "video0"); // the dublons
            // The video's win is read from the station's data under Dublons. The final checks show
            // takeGiftsAndClose hands both the gift and this win to the player.
            int won = (int)tree.Data.Single(e => e.Key == "Dublons").Value;
            Click(Panel<UIChristmasPanel>(), "takeGiftsAndClose");

            Assert.Equal(before + amount, Count(gift));
            // The win lies between 50 and 149, both included.
            Assert.InRange(won, 50, 149);
            Assert.Equal(dublons + won, Get<SaveGameManager>().GetPlayer().Dublon);
        }
    }
}
