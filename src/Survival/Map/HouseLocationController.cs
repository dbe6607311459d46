/*
 * Represents the "House" map location. Every ILocation and IPanel call is passed straight to the
 * injected LocationView, and Listen gives the view OnButton as its button callback.
 */
using Acme.Gui.Interfaces;
using Zenject;

namespace Survival.Map
{
    public partial class HouseLocationController : ILocation, IPanel
    {
        private readonly LocationView _view;

        /// <summary>
        /// Zenject resolves the view by the id "House", the same string Uid returns, so the
        /// controller and its scene view are tied to one location.
        /// </summary>
        public HouseLocationController([Inject(Id = "House")] LocationView view)
        {
            _view = view;
        }
        
        public string Uid => "House";
        
        public void Attach(UnityEngine.Transform parent)
        {
            _view.Attach(parent);
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
            _view.Listen(OnButton);
        }

        public void Unlisten()
        {
            _view.Unlisten();
        }

        public UnityEngine.Vector3 GetPosition()
        {
            return _view.GetPosition();
        }

        public void OnButton()
        {
        }

        public void SetState(bool state)
        {
            _view.SetState(state);
        }
    }    
}
