/*
 * Records a ghost ride as time-stamped Moto state frames. They serialize as a version byte, a
 * frame count, then each frame in order. On its first call, Put seeds a frame at time 0 from the
 * moto's current state. Every Put then drops any frames later than the new time before appending,
 * so recording again after a rewind overwrites the tail.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Vellatix.TrialXtreme.Ghost;

namespace Vellatix.TrialXtreme.Ghost
{
    public class GhostWriter 
    {
        private const byte version = 1; 
        private List<GhostFrame> _frames= new List<GhostFrame>(5000);

        public IEnumerable<GhostFrame> frames
        {
            get
            {
                return _frames;
            }
            set
            {
                // The setter copies the given frames into the owned list, while the getter hands
                // out that live list.
                _frames.Clear();
                _frames.AddRange(value);
            }
        }

        public void Cut(float time)
        {
            // Walks from the end, removing each frame later than the cut and restarting at the new
            // last index. It stops at the first frame that is not later, so only a trailing run is
            // removed.
            for(int i = _frames.Count-1; i>= 0; i--)
            {
                if(_frames[i].time > time)
                {
                    _frames.RemoveAt(i);
                    i = _frames.Count;
                }
                else
                {
                    break;
                }
            }
        }

        public void Put(float time, Moto moto)
        {
            if(_frames.Count == 0)
            {
                GhostFrame frame0 = new GhostFrame();
                frame0.time = 0;
                moto.GetState(frame0);
                _frames.Add(frame0);
            }
            Cut(time);

            GhostFrame frame = new GhostFrame();
            frame.time = time;
            moto.GetState(frame);
            _frames.Add(frame);
        }

        public void Serialize(BinaryWriter writer)
        {
            Debug.Log(_frames.Count);
            writer.Write(version);
            writer.Write(_frames.Count);
            foreach(GhostFrame f in _frames)
            {
                f.Write(writer);
            }
        }

        public byte[] Compress()
        {
            byte[] data = null;
            using(MemoryStream stream = new MemoryStream())
            {
                using(BinaryWriter writer = new BinaryWriter(stream))
                {
                    Serialize(writer);
                    data = stream.ToArray();
                }
            }
            return data;
        }
    }
}
