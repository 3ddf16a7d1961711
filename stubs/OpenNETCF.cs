// Stand-in for OpenNETCF.IO.FileEx of the original handheld, which no registry serves for this
// machine: the three members the program calls, handing on to System.IO.File.
using System;
using System.IO;

namespace OpenNETCF.IO
{
	public class FileEx
	{
		public static void SetLastWriteTime(string aSoubor, DateTime aCas)
		{
			File.SetLastWriteTime(aSoubor, aCas);
		}

		public static void SetLastAccessTime(string aSoubor, DateTime aCas)
		{
			File.SetLastAccessTime(aSoubor, aCas);
		}

		public static void SetCreationTime(string aSoubor, DateTime aCas)
		{
			File.SetCreationTime(aSoubor, aCas);
		}
	}
}
