using Zenject;

namespace Construct.Model
{
    /// <summary>A build item (its uid) was selected on the belt: its construction wants a place.</summary>
    public class FindConstructionPlace : Signal<string, FindConstructionPlace>
    {
    }
}
