/*
 * Passes Listen and Unlisten on to each location in its internal list. Attach and Detach have
 * empty bodies.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Gui.Interfaces;
using Zenject;

namespace Survival.Map
{
    public partial class IslandsManager : IPanel
    {
        private readonly List<ILocation> _panels;

        public string Uid => "Islands";

        public void Attach(UnityEngine.Transform parent)
        {
        }

        public void Detach()
        {
        }

        public void Listen()
        {
            foreach (var panel in _panels)
                panel.Listen();
        }

        public void Unlisten()
        {
            foreach (var panel in _panels)
                panel.Unlisten();
        }

        public IslandsManager()
        {
            _panels = new List<ILocation>();
        }

        private ILocation Find(string search)
        {
            // Single throws when no location, or more than one location, has the given Uid.
            return _panels.Single(x => x.Uid == search);
        }
    }
}
