/*
 * Writes a float as a two-byte half-precision value and reads it back as a float, losing
 * precision.
 */
using System;
using System.IO;

namespace Vellatix.Zenmetor
{
	public static class BinaryIOUtils
	{
		public static void WriteHalf(BinaryWriter writer, float value)
		{
			writer.Write((Half)value);
		}

		public static float ReadHalf(BinaryReader reader)
		{
			return (float)reader.ReadHalf();
		}
	}
}
