// Stand-in for the game's content server and the issue tracker (see Server.cs): the console start.
//   dotnet run --project stubs/ContentServer -- --port 8085 --root stubs/content
using System;
using System.Threading;

namespace ContentServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 8085;
			string root = "stubs/content";
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				else if (args[i] == "--root") root = args[i + 1];
			}
			var server = new Server();
			port = server.Start(port, root);
			Console.WriteLine($"serving {server.Root} on http://127.0.0.1:{port}/ (Ctrl+C stops)");
			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.Wait();
			server.Stop();
		}
	}
}
