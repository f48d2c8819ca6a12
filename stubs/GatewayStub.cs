// Stand-in for the SMS gateway, for tries and tests: it is not the real service. It keeps one
// account and answers the paths that Gateway calls on http://127.0.0.1:PORT/api2/.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Threading;

namespace InterconectadosLib.Stubs
{
	public class GatewayStub
	{
		/// <summary>
		/// Each message sent, as "number text".
		/// </summary>
		public List<string> Sent { get; } = new List<string>();
		/// <summary>
		/// The account's remaining credits; each number sent to costs one.
		/// </summary>
		public int Credits { get; set; }
		/// <summary>
		/// Whether the gateway reports itself as online.
		/// </summary>
		public bool On { get; set; } = true;

		private readonly string _user;
		private readonly string _password;
		private readonly HttpListener _listener = new HttpListener();

		public GatewayStub(int port, string user, string password, int credits)
		{
			_user = user;
			_password = password;
			Credits = credits;
			_listener.Prefixes.Add($"http://127.0.0.1:{port}/");
		}

		/// <summary>
		/// Starts listening and answers each request on a background thread.
		/// </summary>
		public void Start()
		{
			_listener.Start();
			new Thread(() =>
			{
				while (true)
				{
					HttpListenerContext context = _listener.GetContext();
					byte[] body = Encoding.UTF8.GetBytes(Answer(context.Request.Url.AbsolutePath, context.Request.QueryString));
					context.Response.OutputStream.Write(body);
					context.Response.Close();
				}
			}) { IsBackground = true }.Start();
		}

		private string Answer(string path, NameValueCollection query)
		{
			if (query["user"] != _user || query["password"] != _password)
				return "Error: wrong user or password";
			if (path == "/api2/get.asp" && query["get"] == "credits")
				return Credits.ToString();
			if (path == "/api2/get.asp" && query["get"] == "status")
				return On ? "Pasarela activa" : "Pasarela apagada";
			if (path != "/api2/")
				return "Error: unknown request";

			string[] numbers = (query["phonenumber"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
			string text = query["Text"];
			if (numbers.Length == 0 || string.IsNullOrEmpty(text))
				return "Error: no number or no text";
			if (numbers.Length > Credits)
				return "Error: not enough credits";

			Credits -= numbers.Length;
			foreach (string number in numbers)
			{
				string line = $"{number} {text}";
				Sent.Add(line);
				Console.WriteLine(line);
			}

			return $"200 OK: {numbers.Length} sent";
		}

		/// <summary>
		/// dotnet run --project stubs -- PORT USER PASSWORD CREDITS [off]
		/// </summary>
		private static void Main(string[] args)
		{
			new GatewayStub(int.Parse(args[0]), args[1], args[2], int.Parse(args[3])) { On = args.Length < 5 || args[4] != "off" }.Start();
			Console.WriteLine($"Stand-in gateway on http://127.0.0.1:{args[0]}/api2/");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
