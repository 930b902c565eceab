/*
 * Reads and writes current HTTP session values by key, and a read that throws yields null instead.
 */
using System;

using System.Web; 

namespace BrasaRa.WebComponents
{
	public class BaseUserSession
	{
		protected object this[string key]
		{
			get
			{
				try
				{
					return HttpContext.Current.Session[key];
				}
				catch (Exception)
				{
					return null;
				}
			}
			set { HttpContext.Current.Session[key] = value; }
		}
	}
}
