/*
 * Opens the dublon chest window when a special item with uid "DublonStatic" is added. The handler
 * first switches the screen state to the backpack and then fires the chest window's open signal.
 * Every other uid is ignored. Initialize subscribes the handler and LateDispose unsubscribes the
 * same method group.
 */
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Survival.Signals;
using Survival.Windows;
using Zenject;

namespace DropContainers
{
    public class DublonChestOpenController : IInitializable, ILateDisposable
    {
        private readonly AddSpecialItem _addSpecialItem;
        private readonly Transitions _transitions;
        private readonly ScreenStateChange _stateChange;
        
        public DublonChestOpenController(AddSpecialItem addSpecialItem, ScreenStateChange stateChange, Transitions transitions)
        {
            _addSpecialItem = addSpecialItem;
            _transitions = transitions;
            _stateChange = stateChange;
        }

        private void OpenDublonContainer(string uid)
        {
            if (uid == "DublonStatic")
            {
                _stateChange.Fire(ScreenState.Backpack);
                _transitions.DublonChest.Fire();
            }
        }

        public void Initialize()
        {
            _addSpecialItem.Listen(OpenDublonContainer);
        }

        public void LateDispose()
        {
            _addSpecialItem.Unlisten(OpenDublonContainer);
        }

        /// <summary>
        /// Holds the open signal for the DublonChestOpenManager window, which is fetched once from
        /// WindowsController when this object is built.
        /// </summary>
        public class Transitions
        {
            public readonly OpenSignal<DublonChestOpenManager> DublonChest;

            public Transitions(WindowsController window)
            {
                DublonChest = window.Window<DublonChestOpenManager>();
            }
        }
    }
}
