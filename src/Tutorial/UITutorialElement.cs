using UnityEngine;

namespace Tutorial
{
    /// <summary>One hint of the first launch's tutorial (UITutorialView shows them in turn): shown until the
    /// tutorial step named Uid is done.</summary>
    public class UITutorialElement : MonoBehaviour
    {
        /// <summary>
        /// Also the text key's suffix: the hint shows the message Tutorial.&lt;Uid&gt;.
        /// </summary>
        public string Uid;
    }
}
