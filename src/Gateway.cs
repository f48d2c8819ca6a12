using System;

namespace InterconectadosLib
{
    public class Gateway
    {
		/// <summary>
		/// The user of the Interconectados account.
		/// </summary>
    	public string Username { get; set; }
		/// <summary>
		/// The key of the Interconectados account.
		/// </summary>
		public string Password { get; set; }
		/// <summary>
		/// The timeout in seconds to be used for requests against the gateway.
		/// </summary>
	    public int Timeout { get; set; }
		/// <summary>
		/// The base address of the gateway.
		/// </summary>
		public string Url { get; set; } = "https://www.interconectados.net/api2/";

	    /// <summary>
	    /// The timeout is in seconds and applies to every request made by this instance.
	    /// </summary>
	    public Gateway(string username, string password, int timeout = 60)
	    {
		    Username = username;
		    Password = password;
		    Timeout = timeout;
	    }

	    /// <summary>
	    /// Gets the number of remaining credits in the account.
	    /// </summary>
	    /// <returns>The number of remaining credits, -1 if there was an error (e.g. wrong credentials).</returns>
	    public int GetCredits()
	    {
		    try
		    {
				// Any reply that does not parse wholly as an int, like any network failure, ends
				// in the catch and gives -1.
				using TimeoutWebClient client = new TimeoutWebClient(Timeout);
				return int.Parse(client.DownloadString(GetGatewayUrl(GatewayAction.GetCredits)));
		    }
			catch
			{}

		    return -1;
	    }

	    /// <summary>
	    /// Generates the URL to connect to the gateway with.
	    /// </summary>
	    /// <param name="action">The action for that URL.</param>
	    /// <param name="appendQuery">Optional additional query to be appended to the URL.</param>
	    private string GetGatewayUrl(GatewayAction action, string appendQuery = "")
	    {
		    // Username and Password are percent-escaped, so '&', '#', '+' or '%' in them reach the gateway as typed.
		    string credentials = $"user={Uri.EscapeDataString(Username ?? "")}&password={Uri.EscapeDataString(Password ?? "")}";

		    switch (action)
		    {
			    case GatewayAction.GetCredits:
					return $"{Url}get.asp?{credentials}&get=credits{appendQuery}";
			    case GatewayAction.GetStatus:
					return $"{Url}get.asp?{credentials}&get=status{appendQuery}";
			    case GatewayAction.SendMessage:
					// Sending uses a different path with no "get=" parameter, so appendQuery must
					// carry the numbers and text.
					return $"{Url}?{credentials}{appendQuery}";
			    default:
				    return null;
		    }
	    }

	    /// <summary>
	    /// Gets the status of the 'Pasarela'.
	    /// </summary>
	    /// <returns>True if it's online, false if there was an error or it's offline.</returns>
	    public bool GetStatus()
	    {
		    return GetStatus(out _);
	    }

	    /// <summary>
	    /// Gets the status of the 'Pasarela'.
	    /// </summary>
	    /// <param name="status">Out parameter containing the 'Status' string of the request response.</param>
	    /// <returns>True if it's online, false if there was an error or it's offline.</returns>
	    public bool GetStatus(out string status)
	    {
		    try
		    {
				using TimeoutWebClient client = new TimeoutWebClient(Timeout);
				status = client.DownloadString(GetGatewayUrl(GatewayAction.GetStatus));

				// The gateway counts as online when its reply contains "activa" in any letter
				// case.
				return status.ToLower().Contains("activa");
		    }
			catch
			{}

		    // Null only when the request failed; an offline reply still returns its raw text.
		    status = null;

		    return false;
	    }

	    /// <summary>
	    /// Sends an SMS.
	    /// </summary>
	    /// <param name="number">The number to send the SMS to. In international format or the given preference of Interconectados for numbers.</param>
	    /// <param name="msg">The message to send.</param>
	    /// <returns>True if the message has been sent, false if there was an error.</returns>
	    public bool SendMessage(string number, string msg)
	    {
		    return SendMessages(new[] { number }, msg);
	    }

		/// <summary>
		/// Sends an SMS.
		/// </summary>
		/// <param name="numbers">The numbers to send the SMS to. In international format or the given preference of Interconectados for numbers.</param>
		/// <param name="msg">The message to send.</param>
		/// <returns>True if the message has been sent, false if there was an error.</returns>
		public bool SendMessages(string[] numbers, string msg)
	    {
		    return SendMessages(numbers, msg, out _);
	    }

	    /// <summary>
	    /// Sends an SMS.
	    /// </summary>
	    /// <param name="number">The number to send the SMS to. In international format or the given preference of Interconectados for numbers.</param>
	    /// <param name="msg">The message to send.</param>
	    /// <param name="response">Out parameter containing the raw text response of the gateway.</param>
	    /// <returns>True if the message has been sent, false if there was an error.</returns>
	    public bool SendMessage(string number, string msg, out string response)
	    {
		    return SendMessages(new[] { number }, msg, out response);
	    }

	    /// <summary>
	    /// Sends an SMS.
	    /// </summary>
	    /// <param name="numbers">The numbers to send the SMS to. In international format or the given preference of Interconectados for numbers.</param>
	    /// <param name="msg">The message to send.</param>
	    /// <param name="response">Out parameter containing the raw text response of the gateway.</param>
	    /// <returns>True if the message has been sent, false if there was an error.</returns>
	    public bool SendMessages(string[] numbers, string msg, out string response)
	    {
		    try
		    {
				// Each number and the text are percent-escaped, so a leading '+' stays a plus. Numbers
				// are joined with commas, so {"34600", "34700"} sends "phonenumber=34600,34700". A null
				// msg sends an empty Text.
				using TimeoutWebClient client = new TimeoutWebClient(Timeout);
				response = client.DownloadString(GetGatewayUrl(GatewayAction.SendMessage, $"&phonenumber={String.Join(",", Array.ConvertAll(numbers, Uri.EscapeDataString))}&Text={Uri.EscapeDataString(msg ?? "")}"));

				// Success means the reply begins with "200". Any other reply is still returned in
				// response; only a thrown request leaves it null.
				return response.StartsWith("200");
		    }
			catch
			{}

		    response = null;

		    return false;
	    }
	}
}
