/*
 * Resolves a pickable by uid from the Pickables model first and falls back to the item generator
 * when that lookup returns null.
 */
using Survival.Models;

namespace Survival.Controllers
{
    public partial class PickablesManager
    {
        private readonly ItemGenerator _generators;
        private readonly Pickables _pickables;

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
