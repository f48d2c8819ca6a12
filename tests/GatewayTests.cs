/*
 * Each test starts a local HTTP stub gateway on a free loopback port, with account "ana" and 10
 * credits. It points a Gateway at the stub's /api2/ path and checks credits, status, sending and
 * failures through it. xUnit builds a new class instance for each fact, so every test gets its own
 * stub, an empty Sent list and 10 credits.
 */
using System.Net;
using System.Net.Sockets;
using InterconectadosLib.Stubs;
using Xunit;

namespace InterconectadosLib.Tests
{
	public class GatewayTests
	{
		/// <summary>
		/// Text and password hold &amp;, %, +, # and non-ASCII letters, and the stub compares
		/// decoded query values, so the tests pass only if these arrive intact.
		/// </summary>
		private const string Text = "Pago & 100% ¿hoy? ñ";
		private const string Password = "cl&ve+1%#";
		private readonly GatewayStub _stub;
		private readonly Gateway _gateway;

		public GatewayTests()
		{
			int port = FreePort();
			_stub = new GatewayStub(port, "ana", Password, 10);
			_stub.Start();
			_gateway = new Gateway("ana", Password, 5) { Url = $"http://127.0.0.1:{port}/api2/" };
		}

		private static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		[Fact]
		public void GetCreditsReadsTheAccount()
		{
			Assert.Equal(10, _gateway.GetCredits());
		}

		[Fact]
		public void GetStatusIsTrueWhileTheGatewayIsOn()
		{
			Assert.True(_gateway.GetStatus(out string status));
			Assert.Equal("Pasarela activa", status);
		}

		[Fact]
		public void SendMessagesSendsTheTextToEachNumber()
		{
			Assert.True(_gateway.SendMessages(new[] { "+34600", "34700" }, Text, out string response));
			Assert.StartsWith("200", response);
			Assert.Equal(new[] { $"+34600 {Text}", $"34700 {Text}" }, _stub.Sent);
			// Each of the two numbers costs one credit: 10 − 2 = 8.
			Assert.Equal(8, _gateway.GetCredits());
		}

		[Fact]
		public void WrongPasswordGivesMinusOneAndTheReply()
		{
			Gateway gateway = new Gateway("ana", "otra", 5) { Url = _gateway.Url };
			Assert.Equal(-1, gateway.GetCredits());
			Assert.False(gateway.SendMessage("34600", Text, out string response));
			Assert.Equal("Error: wrong user or password", response);
			// The stub checks credentials before sending, so nothing is recorded.
			Assert.Empty(_stub.Sent);
		}

		[Fact]
		public void GatewayOffGivesFalseAndTheRawStatus()
		{
			_stub.On = false;
			Assert.False(_gateway.GetStatus(out string status));
			Assert.Equal("Pasarela apagada", status);
		}

		[Fact]
		public void NothingListeningGivesFalseAndNull()
		{
			// The port is freed again, so nothing is listening on it.
			Gateway gateway = new Gateway("ana", Password, 5) { Url = $"http://127.0.0.1:{FreePort()}/api2/" };
			Assert.False(gateway.GetStatus(out string status));
			Assert.Null(status);
			Assert.False(gateway.SendMessages(new[] { "34600" }, Text, out string response));
			Assert.Null(response);
		}
	}
}
