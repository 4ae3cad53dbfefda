/*
 * Replays a recorded ghost ride on a Moto, shifted by a settable offset. Frames are read from a
 * byte array in the layout that GhostWriter.Serialize writes, then interpolated by time. _current
 * is a cursor into the frames that only moves forward within Get. It goes back to 1 whenever the
 * requested time is earlier than the previous call's time.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;

namespace Vellatix.TrialXtreme.Ghost
{
    public class GhostReader
    {
        private float _lastTime = 0;
        private List<GhostFrame> _frames = new List<GhostFrame>(5000);
        private int _current = 1;
        private Vector3 _offset = new Vector3(0f,0f,0f); 

        public static GhostReader Decompress(byte[] data)
        {
            MemoryStream stream = new MemoryStream(data);
            GhostReader reader = new GhostReader();
            reader.Deserialize(new BinaryReader(stream));
            return reader;
        }

        public void Reset()
        {
            _current = 1;
        }

        public bool Get(float time, Moto moto)
        {
            
            bool     haveData = false;
            if(time < _lastTime)
            {
                Reset();
            }
            _lastTime = time;

            // With fewer than two frames there is nothing to interpolate, so the moto is left
            // untouched and false is returned.
            if(_frames.Count < 2)
            {
                return haveData;
            }

            while(true)
            {
                // Example: with frame times 0, 0.1 and 0.2 and a time of 0.15, the cursor moves to
                // 2, k is 0.5 between 0.1 and 0.2, and the result is true. Past the last frame the
                // loop stops on that frame, InverseLerp clamps k to 1, and false is returned.
                if(_current >= _frames.Count - 1 && _frames[_current].time <= time)
                {
                    break;
                }

                if(_frames[_current].time > time)
                {
                    haveData = true;
                    break;
                }

                _current++;
            }

            GhostFrame prev = _frames[_current-1];
            GhostFrame curr = _frames[_current];           

            float k = Mathf.InverseLerp(prev.time, curr.time, time);
            GhostFrame lerp = GhostFrame.Lerp(prev, curr, k);
            moto.SetState(lerp, _offset);
            return haveData;
        }

        public void Deserialize(BinaryReader reader)
        {
            var version = reader.ReadByte();
            _frames.Clear();
            int count = reader.ReadInt32();
            for(int i=0; i < count; ++i)
            {
                GhostFrame frame = new GhostFrame();
                frame.Read(reader);
                _frames.Add(frame);
            }
        }

        public void SetOffset(Vector3 offset)
        {
            _offset = offset;
        }
    }
}
