using System;
using System.Text;
using System.Collections;
using System.Xml;
using System.Web;
using System.Web.Caching;

using TorsaNor.ScormContentPlayer;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
	/// <summary>
	/// <code>
	/// &lt;cosmeticpage frame_name="//frame name" page_href="/page locaton" parameters="url parameters"/&gt;
	/// </code>
	/// </summary>
	
	//Marked serializable so that it can appear in Session
	[Serializable]
	public struct CosmeticPage
	{
		public string FrameName;
		public string PageHref;
		public string Parameters;

		/// <summary>Default constructor</summary>
		/// <param name="frameName">location in the hosted page to put page</param>
		/// <param name="pageHref">URL to go to</param>
		/// <param name="parameters">parameters</param>
		public CosmeticPage(string frameName, string pageHref, string parameters)
		{
			this.FrameName = frameName;
			this.PageHref = pageHref;
			// Throws when parameters is null. A non-empty string gains a leading "?", so "a=1"
			// becomes "?a=1".
			if(parameters.Length > 0 
				&& ! parameters.StartsWith("?") )
			{
				parameters = "?" + parameters;
			}
			this.Parameters = parameters;
		}

		/// <summary>Constructor for XML initialization</summary>
		/// <param name="elPage">&lt;cosmeticpage&gt; element</param>
		public CosmeticPage(XmlElement elPage)
		{
			this.FrameName = "";
			this.PageHref = "";
			this.Parameters = "";

			// A null element leaves all three fields as empty strings rather than null.
			if (elPage != null)
			{
				if (elPage.HasAttribute("frame_name")) 
				{
					this.FrameName = elPage.GetAttribute("frame_name");
				}

				if (elPage.HasAttribute("page_href")) 
				{
					this.PageHref = elPage.GetAttribute("page_href");
				}

				if (elPage.HasAttribute("parameters")) 
				{
					// Unlike the string constructor, this keeps the attribute as written, with no
					// "?" added.
					this.Parameters = elPage.GetAttribute("parameters");
				}
			}
		}

		public string ToJavaScriptObject(String tabPrefix)
		{
			StringBuilder b =  new StringBuilder();
			
			b.Append("{\n");

			tabPrefix += "\t";
			// Each entry is prefixed with the tab-deepened indent but has no newline between
			// entries.
			b.Append(tabPrefix + "FrameName: " + JavaScript.Write(this.FrameName) + ",");
			b.Append(tabPrefix + "PageHref: " + JavaScript.Write(this.PageHref) + ",");
			
			// If a "cc" parameter is present, its value is replaced by the current thread's
			// culture code. Other parameters are re-encoded as they are.
			IDictionary paramDict = HttpUtil.ParseQueryString(this.Parameters);
	
			if (paramDict.Contains("cc"))
			{
				paramDict["cc"] = CultureHelper.GetCurrentThreadCultureCode();
			}

			StringBuilder paramString = new StringBuilder("?");
			foreach(string p in paramDict.Keys)
			{
				// A "&" is added only after the first pair, which is the case once the builder
				// holds more than the "?". No parameters give just "?".
				paramString.Append((paramString.Length > 1 ? "&" : "") + p + "=" + HttpUtility.UrlEncode(paramDict[p].ToString()));
			}
			b.Append(tabPrefix + "Parameters: " + JavaScript.Write(paramString.ToString()));
			b.Append("\n}");
			return b.ToString();
		}

		/// <summary>Transform this to an XML element</summary>
		/// <param name="doc">XmlDocument to construct the element within</param>
		/// <returns>The new element</returns>
		public System.Xml.XmlElement ToXmlElement(XmlDocument doc)
		{
			System.Xml.XmlElement el = doc.CreateElement("cosmeticpage");			
			el.SetAttribute("frame_name", this.FrameName);
			el.SetAttribute("page_href", this.PageHref);
			el.SetAttribute("parameters", this.Parameters);

			return el;
		}
	}
}
