// Stand-in for the DW Spectrum recorder: starts RecorderServer from the command line.
using System;
using System.Threading;

namespace DWSpectrumServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 5)
			{
				Console.Error.WriteLine("usage: DWSpectrumServer.exe <address> <port> <username> <password> <data file>");
				return 1;
			}

			new RecorderServer(args[0], int.Parse(args[1]), args[2], args[3], args[4]);
			Console.WriteLine("DW Spectrum stand-in listening on http://" + args[0] + ":" + args[1] + "/ with " + args[4]);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
