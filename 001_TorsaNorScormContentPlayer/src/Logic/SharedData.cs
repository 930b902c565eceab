/*
 * Holds one shared data value of a registration (its target id, value id, index and data) and
 * moves it between XML storage and a client-side JavaScript constructor call. Data is never null:
 * the field starts empty, the setter turns null into an empty BinaryString, and the XML
 * constructor only assigns new instances.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
	using System;

	public class SharedData : ScormContentPlayerObject
	{
		private string sharedDataId;
		private string sharedDataValId;
		private BinaryString data = new BinaryString("");
		private string scormRegistrationId;
		private int index;

		public SharedData() {}
	
		/// <summary>
		/// Takes the map's TargetId as its id, while the index stays 0 and the value id null.
		/// </summary>
		public SharedData(SharedDataMap definition) 
		{
			this.sharedDataId = definition.TargetId;
		}

		public SharedData(string sharedDataId, int index) 
		{
			this.sharedDataId = sharedDataId;
			this.index = index;
		}

		/// <summary>
		/// Emits three positional arguments: the id, the value id and the data as a string. Index
		/// and registration id are not included.
		/// </summary>
		public override string ToJavaScriptObject(string tabPrefix) 
		{
			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			buf.Append("new SharedData (\r\n");
			tabPrefix += "\t";
			buf.Append(tabPrefix + JavaScript.Write(this.SharedDataId) + ", \r\n");
			buf.Append(tabPrefix + JavaScript.Write(this.SharedDataValId) + ", \r\n");
			buf.Append(tabPrefix + JavaScript.Write((string)this.Data) + "\r\n");
			buf.Append(tabPrefix + ")");
			return buf.ToString();
		}

		/// <summary>
		/// The element must not be null. Unlike the other attributes, a missing SharedDataValId
		/// becomes an empty string, because GetAttribute returns that for absent attributes.
		/// </summary>
		public SharedData(System.Xml.XmlElement elSharedData) 
		{
			// The index is read from "SharedDataIndex", as written by ToXmlElement, or else from
			// "Index"; without either it stays 0.
			if (elSharedData.HasAttribute("SharedDataIndex")) 
			{
				this.index = int.Parse(elSharedData.GetAttribute("SharedDataIndex"));
			}
			else if (elSharedData.HasAttribute("Index")) 
			{
				this.index = int.Parse(elSharedData.GetAttribute("Index"));
			}
			if (elSharedData.HasAttribute("SharedDataId")) 
			{
				this.sharedDataId = elSharedData.GetAttribute("SharedDataId");
			}
			this.sharedDataValId = elSharedData.GetAttribute("SharedDataValId");
			// Data comes from the attribute first, and from a child element only when the
			// attribute is absent; with neither it stays empty.
			if (elSharedData.HasAttribute("Data")) 
			{
				this.data = new BinaryString(elSharedData.GetAttribute("Data"));
			}
			else 
			{
				System.Xml.XmlElement elData = XmlFunctions.GetImmediateChildByName(elSharedData, "Data");
				if (elData != null) 
				{
					this.data = new BinaryString(elData.InnerText);
				}
			}
		}

		/// <summary>
		/// Always writes the data as an attribute through ToXmlSafeString, and ScormRegistrationId
		/// is not written.
		/// </summary>
		public System.Xml.XmlElement ToXmlElement(System.Xml.XmlDocument doc) 
		{
			System.Xml.XmlElement elSharedData = doc.CreateElement("SharedData");
			elSharedData.SetAttribute("SharedDataIndex", this.index.ToString());
			elSharedData.SetAttribute("SharedDataId", this.sharedDataId);
			elSharedData.SetAttribute("SharedDataValId", this.sharedDataValId);
			elSharedData.SetAttribute("Data", this.data.ToXmlSafeString());
			return elSharedData;
		}

		public string ScormRegistrationId 
		{
			get { return scormRegistrationId;}
			set { scormRegistrationId = value;}
		}

		public int Index 
		{
			get { return index;}
			set { index = value;}
		}

		public string SharedDataId 
		{
			get { return sharedDataId;}
			set { sharedDataId = value;}
		}

		public BinaryString Data 
		{
			get { return data;}
			set 
			{ 
				if (value == null) 
				{
					data = new BinaryString("");	
				}
				else 
				{
					data = value;	
				}
			}
		}

		public string SharedDataValId 
		{
			get { return sharedDataValId;}
			set { sharedDataValId = value;}
		}
	}
}
