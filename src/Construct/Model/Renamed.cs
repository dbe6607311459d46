/*
 * Pairs a station section's previous uid with its newly generated uid.
 */
namespace Construct.Model
{
    public class Renamed

    {
        public string OldUid;
        public string NewUid;
    }
}
