/*
 * Asset listing ranks, each pairing a rating value, rank number and division with a frame texture,
 * plus one texture list for divisions.
 */
using System;
using System.Collections.Generic;

namespace Vellatix.TrialXtreme {
    public class Ranking : Asset {
    
        [Serializable]
        public class Rank {
            public int ratingValue;
            public int rank;
            public int division;
            public UnityEngine.Texture2D frame;
        }
    
        public List<Rank> ranks;
        public List<UnityEngine.Texture2D> divisionsTextures;
    }
}
