// Stand-in for the ModernHttpClient package: the native handler is the framework's HttpClientHandler.
using System.Net.Http;

namespace ModernHttpClient
{
	/// <summary>
	/// The HTTP handler the services build their HttpClient with.
	/// </summary>
	public class NativeMessageHandler : HttpClientHandler
	{
	}
}
