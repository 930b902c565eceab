/*
 * Holds the pages used to present the player (deliver, content frame, intermediate, popup
 * launcher, help, API wrapper and any others) plus extra header text. The XML constructor reads
 * them from a cosmetics element and ToXmlElement writes one back with the same element names. Help
 * and API wrapper pages are not written, so after a round trip they fall back to their defaults.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
	using System;
	using System.Collections;
	using System.Xml;

	[Serializable]
	public class Cosmetics
	{
		private CosmeticPage deliverPage;
		private CosmeticPage contentFrame;
		private CosmeticPage intermediatePage;
		private CosmeticPage popupLauncherPage;
		/// <summary>
		/// Help and API wrapper pages default to pages built from fixed file names, so they are set
		/// even when no XML is given.
		/// </summary>
		private CosmeticPage helpPage = new CosmeticPage("", "help.html", "");
		private CosmeticPage wrapScoWithApiPage = new CosmeticPage("", "apiwrapper.html", "");
		/// <summary>
		/// Stays null unless the XML has an otherpages element.
		/// </summary>
		public CosmeticPage[] OtherPages;
		private string headerAdditions = "";

		public Cosmetics() {}

		public Cosmetics(XmlElement elCosmetics) 
		{
            // A null element leaves every page at its default, so the four main pages stay null.
            if (elCosmetics != null)
            {
                XmlElement elDeliverPage = XmlFunctions.GetImmediateChildByName(elCosmetics, "deliverpage");
                if (elDeliverPage != null)
                {
                    // Each wrapper element holds the page as its first child, which must be an
                    // element; a comment or text node in first place would fail the cast.
                    DeliverPage = new CosmeticPage((XmlElement) elDeliverPage.FirstChild);
                }

                XmlElement elContentFrame = XmlFunctions.GetImmediateChildByName(elCosmetics, "contentframe");
                if (elContentFrame != null)
                {
                    ContentFrame = new CosmeticPage((XmlElement) elContentFrame.FirstChild);
                }

                XmlElement elIntermediatePage = XmlFunctions.GetImmediateChildByName(elCosmetics,
                    "intermediatepage");
                if (elIntermediatePage != null)
                {
                    IntermediatePage = new CosmeticPage((XmlElement) elIntermediatePage.FirstChild);
                }

                XmlElement elPopupLauncherPage = XmlFunctions.GetImmediateChildByName(elCosmetics,
                    "popuplauncherpage");
                if (elPopupLauncherPage != null)
                {
                    PopupLauncherPage = new CosmeticPage((XmlElement) elPopupLauncherPage.FirstChild);
                }

                XmlElement elOtherPages = XmlFunctions.GetImmediateChildByName(elCosmetics, "otherpages");
                if (elOtherPages != null)
                {
                    // Only cosmeticpage children are taken, so an otherpages element with none
                    // gives an empty array rather than null.
                    ArrayList otherPages = XmlFunctions.GetImmediateChildrenByName(elOtherPages, "cosmeticpage");
                    OtherPages = new CosmeticPage[otherPages.Count];
                    int count = 0;
                    foreach (XmlElement el in otherPages)
                    {
                        OtherPages[count] = new CosmeticPage(el);
                        count++;
                    }
                }

                // InnerText joins the text of all descendant nodes, so any nested tags are lost
                // and only their text is kept.
                this.HeaderAdditions =
                    XmlFunctions.GetImmediateChildByName(elCosmetics, "headeradditions", true).InnerText;
            }
		}

		public CosmeticPage DeliverPage
		{
			get { return deliverPage; }
			set { deliverPage = value; }
		}

		public CosmeticPage ContentFrame
		{
			get { return contentFrame; }
			set { contentFrame = value; }
		}

		public CosmeticPage IntermediatePage
		{
			get { return intermediatePage; }
			set { intermediatePage = value; }
		}

		public CosmeticPage PopupLauncherPage
		{
			get { return popupLauncherPage; }
			set { popupLauncherPage = value; }
		}

		public CosmeticPage HelpPage
		{
			get { return helpPage; }
			set { helpPage = value; }
		}

		public CosmeticPage WrapScoWithApiPage
		{
			get { return wrapScoWithApiPage; }
			set { wrapScoWithApiPage = value; }
		}

		public string HeaderAdditions
		{
			get{return headerAdditions;}
			set{headerAdditions = value;}
		}

		public XmlElement ToXmlElement(XmlDocument doc) 
		{
			XmlElement toReturn = doc.CreateElement("cosmetics");

			// DeliverPage, ContentFrame, IntermediatePage and PopupLauncherPage must all be set
			// before this is called, because each is serialized without a null check.
			XmlElement elDeliver = doc.CreateElement("deliverpage");
			elDeliver.AppendChild(DeliverPage.ToXmlElement(doc));
			toReturn.AppendChild(elDeliver);

			XmlElement elContentFrame = doc.CreateElement("contentframe");
			elContentFrame.AppendChild(ContentFrame.ToXmlElement(doc));
			toReturn.AppendChild(elContentFrame);

			XmlElement elIntermediatePage = doc.CreateElement("intermediatepage");
			elIntermediatePage.AppendChild(IntermediatePage.ToXmlElement(doc));
			toReturn.AppendChild(elIntermediatePage);

			XmlElement elPopupLauncherPage = doc.CreateElement("popuplauncherpage");
			elPopupLauncherPage.AppendChild(PopupLauncherPage.ToXmlElement(doc));
			toReturn.AppendChild(elPopupLauncherPage);

			// The otherpages element is written only when there is at least one page, so a null
			// array and an empty array both read back as null.
			if (this.OtherPages != null && this.OtherPages.Length > 0) 
			{
				XmlElement elOtherPages = doc.CreateElement("otherpages");
				foreach (CosmeticPage page in this.OtherPages) 
				{
					elOtherPages.AppendChild(page.ToXmlElement(doc));
				}
				toReturn.AppendChild(elOtherPages);
			}

			XmlElement elHeaderAdditions = doc.CreateElement("headeradditions");
			elHeaderAdditions.InnerText = this.HeaderAdditions;
			toReturn.AppendChild(elHeaderAdditions);

			return toReturn;
		}
	}
}
