/*
 * Asset with fields for a moto, character, time, level, icons and ids. The record bytes are loaded
 * from a "record" text asset on each read and are not cached.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme {
    public class GhostDummy : Asset {
        public string moto;
        public string character;
        public float time;
        public LevelInfo levelInfo;
		
        public byte[] record
        {
            get { 
                TextAsset textAsset = Load<TextAsset>("record");
                return textAsset.bytes;
            }
        }

        public Texture[] icons;
	
        public string[] fbIds;
    }
}
