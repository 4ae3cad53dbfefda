/*
 * One recorded ghost sample: time plus the poses of the bike, front fork, rear fork and rider
 * body. Lerp blends two samples for playback. Write and Read pack a frame that keeps only the y
 * and z positions and one x-axis angle per rotation, so Read must consume fields in exactly the
 * order Write emits them.
 */
using System.IO;
using Vellatix.Zenmetor;
using UnityEngine;

namespace Vellatix.TrialXtreme.Ghost
{
public class GhostFrame
{
    public float time;
    public Vector3 bikePosition;
    public Quaternion bikeRotation;
    public Vector3 frontForkPosition;
    public Quaternion rearForkRotation;
    public Vector3 bodyPosition;
    public Quaternion bodyRotation;

    /// <summary>
    /// t is passed straight to Unity's Lerp functions, which clamp it to 0..1; time is blended
    /// along with the poses.
    /// </summary>
    public static GhostFrame Lerp(GhostFrame from, GhostFrame to, float t)
    {
        var result = new GhostFrame();
        result.time = Mathf.Lerp(from.time, to.time, t);
        result.bikePosition = Vector3.Lerp(from.bikePosition, to.bikePosition, t);
        result.bikeRotation = Quaternion.Lerp(from.bikeRotation, to.bikeRotation, t);
        result.frontForkPosition = Vector3.Lerp(from.frontForkPosition, to.frontForkPosition, t);
        result.rearForkRotation = Quaternion.Lerp(from.rearForkRotation, to.rearForkRotation, t);
        result.bodyPosition = Vector3.Lerp(from.bodyPosition, to.bodyPosition, t);
        result.bodyRotation = Quaternion.Lerp(from.bodyRotation, to.bodyRotation, t);
        return result;
    }

    public void Write(BinaryWriter writer)
    {
        BinaryIOUtils.WriteHalf(writer, time);
        BinaryIOUtils.WriteHalf(writer, bikePosition.y);
        writer.Write(bikePosition.z); //Always has a high value, so the exponent part is unable to cover the value with decent precision

        // Flattens the rotation to one pitch angle. When yaw and roll are both about 180 degrees,
        // the same orientation is expressed with a mirrored pitch, so x becomes 540 - x wrapped
        // into 0..360. For example, eulerAngles (10, 180, 180) is stored as 170.
        float x = bikeRotation.eulerAngles.x % 360f;
        if (Mathf.Abs(Mathf.Abs(bikeRotation.eulerAngles.y) - 180) < .1f && Mathf.Abs(Mathf.Abs(bikeRotation.eulerAngles.z) - 180) < .1f)
        {
            x = (540 - x)%360f;
        }
        BinaryIOUtils.WriteHalf(writer, x);

        BinaryIOUtils.WriteHalf(writer, frontForkPosition.y);
        BinaryIOUtils.WriteHalf(writer, frontForkPosition.z);
        BinaryIOUtils.WriteHalf(writer, rearForkRotation.eulerAngles.x);

        BinaryIOUtils.WriteHalf(writer, bodyPosition.y);
        BinaryIOUtils.WriteHalf(writer, bodyPosition.z);
        BinaryIOUtils.WriteHalf(writer, bodyRotation.eulerAngles.x);
    }

    public void Read(BinaryReader reader)
    {
        time = BinaryIOUtils.ReadHalf(reader);
        // x components come back as zero and rotations as pure x-axis turns; only the bike z is a
        // full float, and the rest are halves.
        bikePosition = new Vector3(0, BinaryIOUtils.ReadHalf(reader), reader.ReadSingle());
        bikeRotation = Quaternion.AngleAxis(BinaryIOUtils.ReadHalf(reader), Vector3.right);

        frontForkPosition = new Vector3(0, BinaryIOUtils.ReadHalf(reader), BinaryIOUtils.ReadHalf(reader));
        rearForkRotation = Quaternion.AngleAxis(BinaryIOUtils.ReadHalf(reader), Vector3.right);

        bodyPosition = new Vector3(0, BinaryIOUtils.ReadHalf(reader), BinaryIOUtils.ReadHalf(reader));
        bodyRotation = Quaternion.AngleAxis(BinaryIOUtils.ReadHalf(reader), Vector3.right);
    }
}
}
