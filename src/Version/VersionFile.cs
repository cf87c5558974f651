/*
 * Holds one version file entry's size, version, space size and priority flag; ToString prints all
 * of them except priority.
 */
using System;
using UnityEngine;


namespace Version
{
	public class VersionFile
	{
		public uint size;
		public string version;
		public uint spaceSize;

		public bool priority;

		public VersionFile()
		{
		}

		public override string ToString()
		{
			return string.Format("[VersionFile: size={0}, version={1}, spaceSize={2}]", size, version, spaceSize);
		}
	}
}
