using System;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace TorsaNor.ScormContentPlayer.Logic.Utilities
{
	public class EngineInstanceId
	{
		//This is used to determine if we are in the same running instance
		//even across appdomains
		private static string engineInstanceId = null;

		/// <summary>
		/// Lazy double-checked initialisation: the id is created once per AppDomain, because the
		/// static field is per AppDomain, and every later call returns the same GUID.
		/// </summary>
		public static string GetEngineInstanceId()
		{
			//Check if we are the first time through
			if (engineInstanceId == null)
			{
				//If we are the first time through, lock on the type, so we will stall for other instances
				lock(typeof(CommonFunctions))
				{
					//After locking, remake sure we are the first time through
					if(engineInstanceId == null)
					{
						engineInstanceId = System.Guid.NewGuid().ToString();
					}
				}
			}

			return engineInstanceId;
		}
	}
}
