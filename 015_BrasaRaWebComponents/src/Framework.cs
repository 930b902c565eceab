using System.Web;

using BrasaRa.WebComponents;
using BrasaRa.DataObjects;

namespace BrasaRa.WebComponents
{
	/// <summary> This class provides access to our D.A.L. and our Session. </summary>
	public class Framework : DataFramework
	{
		private UserSession _userSession;

		public UserSession session
		{
			get {
				// Created on first read. Assigning null makes the next read create a new
				// UserSession.
				if (_userSession == null)
				{
					_userSession = new UserSession();
				}

				return _userSession;
			}
			set { _userSession = value; }
		}
	}
}
