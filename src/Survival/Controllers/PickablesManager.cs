using Survival.Models;

namespace Survival.Controllers
{
    public partial class PickablesManager
    {
        public PickablesManager(ItemGenerator generators, Pickables pickables)
        {
            _generators = generators;
            _pickables = pickables;
        }

        public IPickable Get(string uid)
        {
            return _pickables.Get(uid) ?? _generators.Get(uid);
        }
    }
}
