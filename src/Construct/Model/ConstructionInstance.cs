using UnityEngine;

namespace Construct.Model
{
    /// <summary>A built construction in the scene, with the section it was built from.</summary>
    public class ConstructionInstance : MonoBehaviour
    {
        public Section Section { get; private set; }

        public string Uid => Section.Uid;

        public string Element => Section.Element;

        public ConstructionInstance Set(Section section)
        {
            Section = section;
            return this;
        }

        public void Destory()
        {
            Destroy(gameObject);
        }
    }
}
