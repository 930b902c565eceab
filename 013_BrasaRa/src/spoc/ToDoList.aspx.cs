/*
 * Supplies SpocBase with the current user's to-do list XML and the path of its stylesheet file
 * under Anonymous.
 */
using System.Web.UI;

namespace BrasaRa.spoc
{
	public class ToDoList : SpocBase
	{
		protected System.Web.UI.HtmlControls.HtmlForm form;

		override protected string GetFileNameOfVelreVioXslt()
			{
				return "Anonymous/ToDoList.xslt";
			}

		override protected string GetXml()
		{
			return SharePointV2.GetMyToDoList(CurrentEncryptedNetworkAlias);
		}
	}
}
