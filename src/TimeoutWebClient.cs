/*
 * Wraps WebClient so that the requests it creates get a timeout given in seconds.
 */
using System.Net;

namespace InterconectadosLib
{
	class TimeoutWebClient : WebClient
	{
		private readonly int _timeout;

		public TimeoutWebClient(int timeout)
		{
			_timeout = timeout;
		}

		protected override WebRequest GetWebRequest(System.Uri uri)
		{
			WebRequest request = base.GetWebRequest(uri);

			// Seconds become milliseconds: 60 gives 60000.
			request.Timeout = _timeout * 1000;

			return request;
		}
	}
}
