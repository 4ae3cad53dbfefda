/*
 * Plain holder for a checkpoint's level, position, time, recorded ghost frames and fail count.
 */
using System.Collections.Generic;
using Vellatix.TrialXtreme.Ghost;
using UnityEngine;

namespace Vellatix.TrialXtreme
{

public class RideCheckpointData
{
    public LevelInfo level;
    public Vector3 position;
    public float distanceTime;
    public IEnumerable<GhostFrame> frames;
    public int failsCount;
}

}
