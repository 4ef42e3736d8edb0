using Microsoft.AspNetCore.Authentication;

namespace MelviTec.Domain.Entities
{
	/// <summary>
	/// Options of the ApiKey scheme: the request header to read and the token it must hold.
	/// </summary>
	public class ApiKeyOptions : AuthenticationSchemeOptions
	{
		public string HeaderName { get; set; }

		public string TokenValue { get; set; }
	}
}
