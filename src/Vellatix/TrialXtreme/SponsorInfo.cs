/*
 * Asset that holds only a sponsor's display title string.
 */
namespace Vellatix.TrialXtreme
{
    public class SponsorInfo : Asset
    {
        public string title;
    }
}
