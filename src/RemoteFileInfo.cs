/*
 * Plain data record for a remote entry's name, timestamp, directory flag and size.
 */
using System;

namespace Tornevio.Network 
{

	public class RemoteFileInfo
	{
		public string Name;
		public DateTime DateTime;
		public bool IsDirectory;
		public long Size;

	}

}
