/*
 * Package reward granted once the player's star total in the package reaches a threshold.
 * Completion state is read from the profile.
 */
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
    public class PackagePrize : Asset, IMetaCoding
    {
        public Package package;

        public int stars = 20;

        public SponsorInfo sponsor;

        public CharacterPartInfo item;

        public int coins;

        public bool IsCompleted => Profile.ProfileGetBool(this, "completed");

        public bool CanComplete()
        {
            // A prize already marked completed can never be claimed again.
            if (IsCompleted) return false;
            int openStarsCount;
            int stars;
            package.GetProgress(out openStarsCount, out stars);
            // The star total from package progress is compared with the threshold: with 20
            // required, 21 stars gives true and 19 gives false.
            return stars >= this.stars;
        }

        public void Complete()
        {
            if (!CanComplete()) return;
        }

        public void Encode(JsonHash hash)
        {
            hash.Set("package", package);
            hash.Set("stars", stars);
            hash.Set("sponsor", sponsor);
            hash.Set("item", item);
            hash.Set("coins", coins);
        }
    }
}
