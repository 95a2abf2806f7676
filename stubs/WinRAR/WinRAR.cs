// Plain stand-in for WinRAR's command line, as UnZip.unCompressRAR runs it: `x "ARCHIVE" "FOLDER" -y`
// in the archive's folder. It extracts the archive into the folder with Debian's bsdtar
// (libarchive-tools), which reads zip and rar archives, and exits with its code.
using System;
using System.Diagnostics;
using System.IO;

public static class WinRAR
{
	public static int Main(string[] args)
	{
		if (args.Length < 3 || args[0] != "x")
		{
			Console.Error.WriteLine("usage: WinRAR x ARCHIVE FOLDER -y");
			return 2;
		}
		Directory.CreateDirectory(args[2]);
		var tar = new ProcessStartInfo("bsdtar", "-xf \"" + Path.GetFullPath(args[1]) + "\" -C \"" + Path.GetFullPath(args[2]) + "\"") { UseShellExecute = false };
		using (Process p = Process.Start(tar))
		{
			p.WaitForExit();
			return p.ExitCode;
		}
	}
}
