/*
 * Declares a show signal carrying a string and an object array, a hide signal with no payload, and
 * a holder that receives both through its constructor.
 */
using Zenject;

namespace Survival.Signals
{
    public class ShowMessage : Signal<string, object[], ShowMessage>
    { }

    public class HideMessage : Signal<HideMessage>
    { }

    public class TextMessageSignals
    {
        public readonly ShowMessage Show;
        public readonly HideMessage Hide;
        
        public TextMessageSignals(ShowMessage show, HideMessage hide)
        {
            Show = show;
            Hide = hide;
        }
    }
}
