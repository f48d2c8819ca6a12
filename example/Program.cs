using System;
using InterconectadosLib;

namespace Example
{
	class Program
	{
		/// <summary>
		/// dotnet run --project example -- USER PASSWORD [NUMBERS TEXT], against GATEWAY_URL when it is set.
		/// </summary>
		static void Main(string[] args)
		{
			Gateway gateway = new Gateway(args[0], args[1]);
			string url = Environment.GetEnvironmentVariable("GATEWAY_URL");
			if (!string.IsNullOrEmpty(url))
				gateway.Url = url;

			Console.WriteLine($"Status: {gateway.GetStatus(out string status)} ({status})");
			Console.WriteLine($"Credits: {gateway.GetCredits()}");
			if (args.Length < 4)
				return;

			Console.WriteLine($"Sent: {gateway.SendMessages(args[2].Split(','), args[3], out string response)} ({response})");
			Console.WriteLine($"Credits: {gateway.GetCredits()}");
		}
	}
}
