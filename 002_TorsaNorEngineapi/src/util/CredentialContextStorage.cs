/*
 * Keeps an authentication object in the current HTTP request's Items under one fixed key, so later
 * code in the same request can read it back.
 */
using System;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.util
{
	public static class CredentialContextStorage
	{
		private const string ApiCredentialKey = "ApiCredential";

		public static void SetCredential(IAuthentication credential)
		{
			if(credential == null)
			{
				throw new ArgumentNullException("credential");
			}
			HttpContext.Current.Items[ApiCredentialKey] = credential;
		}

		public static IAuthentication GetCredential()
		{
			return (IAuthentication) HttpContext.Current.Items[ApiCredentialKey];
		}
	}
}
