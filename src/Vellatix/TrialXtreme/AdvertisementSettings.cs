/*
 * Reads advertising configuration from a JSON hash and hands out fallback providers one at a time.
 * The constructor fills the main and video provider names, the fallback list and, from an optional
 * "custom" child, an image, link and repeat count. FallbackProvider and IsAnyFallbackLeft share
 * the private cursor currentFallback.
 */
using Vellatix.Json;

namespace Vellatix.TrialXtreme
{
    public class AdvertisementSettings
    {
        public string provider;
        public string videoProvider;
        public string[] fallback;
        public string link;
        public string image;
        public int repeats;
        /// <summary>
        /// Index of the next fallback to hand out; only FallbackProvider advances it.
        /// </summary>
        private int currentFallback = 0;

        public AdvertisementSettings(JsonHash hash)
        {
            hash.TryGet("provider", out provider);
            hash.TryGet("videoProvider", out videoProvider);
            hash.TryGetStrings("fallback", out fallback);
            JsonHash custom = hash.GetChild("custom");

            // Image, link and repeats keep their defaults when the "custom" child is absent.
            if (custom != null)
            {
                custom.TryGet("image", out image);
                custom.TryGet("link", out link);
                custom.TryGet("repeats", out repeats);
            }
        }

        public bool IsAnyFallbackLeft
        {
            get
            {
                // Stays true until FallbackProvider has returned every fallback entry once.
                return fallback.Length > currentFallback;
            }
        }

        /// <summary>
        /// With fallback ["a","b"], successive calls return "a", "b", then "b" forever, because the
        /// cursor stops at the end; an empty list returns provider instead.
        /// </summary>
        public string FallbackProvider()
        {
            int count = fallback.Length;

            if (count == 0)
            {
                return provider;
            }
            if (count > currentFallback)
            {
                return fallback[currentFallback++];
            }

            return fallback[fallback.Length - 1];
        }
    }
}
