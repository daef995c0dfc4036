/*
 * Maps an HTTP status to the app's EResponseCode. Only the listed statuses get their own code;
 * every other one, such as 404, 201 or 503, becomes ServerError.
 */
using System.Net;
using System.Net.Http;
using Xamarin.Forms;
using SafetyProduct.Resources;

namespace SafetyProduct
{
	internal static class WebExtensions
	{
		/// <summary>
		/// Forbidden maps to NoDataFound. BaseHttpService calls this only for non-success replies,
		/// so the OK and Accepted cases are not reached from there.
		/// </summary>
		internal static EResponseCode ToDomainCode(this HttpStatusCode statusCode){
			switch (statusCode)
            {
				case HttpStatusCode.OK:
				case HttpStatusCode.Accepted:
					return EResponseCode.Ok;
				case HttpStatusCode.BadRequest:
					return EResponseCode.BadRequest;
				case HttpStatusCode.Forbidden:
					return EResponseCode.NoDataFound;
				case HttpStatusCode.InternalServerError:
					return EResponseCode.ServerError;
				case HttpStatusCode.Unauthorized:
					return EResponseCode.Unauthorized;
				default:
					return EResponseCode.ServerError;
            }
		}
	}
}
