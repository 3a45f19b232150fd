/*
 * Patcher's version brief, set in DoPatcher and read and cleared in DoRealPatcher.
 */
using Peldatia.FirmWare;
using ProtoBuf;
using UnityEngine;
namespace Peldatia.FirmWare
{
	public static partial class Patcher
	{
		internal static VersionBrief VerBrief { get; private set; }
	}
}
