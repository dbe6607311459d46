using System.Collections.Generic;
using System.Linq;
using Acme.Gui.Interfaces;
using Zenject;

namespace Survival.Map
{
    public partial class IslandsManager : IPanel
    {
        public IslandsManager()
        {
            _panels = new List<ILocation>();
        }

        private ILocation Find(string search)
        {
            return _panels.Single(x => x.Uid == search);
        }
    }
}
