/*
 * Decides whether a web request accepts a server's SSL certificate, based on the problem code it
 * reports.
 */
using System.Security.Cryptography.X509Certificates;
using System.Net;

namespace BrasaRa.ScormEngineIntegration
{
	/// <summary>
	/// Handles SSL certificate check response
	/// </summary>
	public class VelreVioCertificatePolicy : ICertificatePolicy
	{
		public bool CheckValidationResult(ServicePoint srvPoint, X509Certificate certificate, WebRequest request, int certificateProblem)
		{
			// Accepts only when no problem was reported (code zero); any nonzero code rejects the
			// certificate.
			return certificateProblem == 0;
		}
	}
}
