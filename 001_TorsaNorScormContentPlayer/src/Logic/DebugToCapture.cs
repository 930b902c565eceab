/*
 * Holds the debug-capture switches: an audit flag and a detailed flag for each module (control,
 * runtime, sequencing and look-ahead, with an extra simple flag for sequencing), plus a timestamp
 * flag. InitializeFromXML fills them from the attributes of a debugtocapture element, and
 * ToXmlElement writes them back out as one such element. Because this is a struct,
 * InitializeFromXML and the setters change only the copy they are called on. Calling them on a
 * copy returned by a property or method leaves the stored value unchanged.
 */
using System;
using System.Xml;
using TorsaNor.ScormContentPlayer;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
	/// <summary>
	/// <code>
	/// &lt;debugtocapture control_audit="true/false" control_detailed="true/false" rte_audit="true/false" rte_detailed="true.false" sequencing_audit="true/false" sequencing_detailed="true/false" sequencing_simple="true/false" look_ahead_audit="true/false" look_ahead_detailed="true/false" include_timestamps="true/false"/&gt;
	/// </code>
	/// </summary>
	//Marked serializable so that it can appear in Session
	[Serializable]
	public struct DebugToCapture
	{
		// Audit by module
		private bool controlAudit;
		/// <summary>
		/// All ten flags are false in a default struct until XML or a setter changes them.
		/// </summary>
		private bool controlDetailed;

		private bool rteAudit;
		private bool rteDetailed;

		private bool sequencingAudit;
		private bool sequencingDetailed;
		/// <summary>
		/// Sequencing alone has this third flag, read from and written to the sequencing_simple
		/// attribute.
		/// </summary>
		private bool sequencingSimple;

		private bool lookAheadAudit;
		private bool lookAheadDetailed;

		// Include timestamps
		private bool includeTimestamps; 

		/// <summary>Initiaize from an XML fragment</summary>
		/// <param name="elDebug">&lt;debugtocapture/&gt; element</param>
		public void InitializeFromXML(XmlElement elDebug)
		{
			// A null element leaves every flag as it was; nothing is reset.
			if (elDebug != null)
			{
				// Each attribute is applied only if present, so a missing one keeps the current
				// value, and a second call merges its element into the first rather than replacing
				// it.
				if (elDebug.HasAttribute("control_audit"))
				{
					// CommonFunctions.ConvertStringToBoolean decides which texts count as true;
					// every attribute below goes through the same call.
					this.ControlAudit = CommonFunctions.ConvertStringToBoolean(elDebug.GetAttribute("control_audit"));
				} 
				if (elDebug.HasAttribute("control_detailed"))
				{
					this.ControlDetailed = CommonFunctions.ConvertStringToBoolean(elDebug.GetAttribute("control_detailed"));
				} 
				if (elDebug.HasAttribute("rte_audit"))
				{
					this.RteAudit = CommonFunctions.ConvertStringToBoolean(elDebug.GetAttribute("rte_audit"));
				} 
				if (elDebug.HasAttribute("rte_detailed"))
				{
					this.RteDetailed = CommonFunctions.ConvertStringToBoolean(elDebug.GetAttribute("rte_detailed"));
				} 
				if (elDebug.HasAttribute("sequencing_audit"))
				{
					this.SequencingAudit = CommonFunctions.ConvertStringToBoolean(elDebug.GetAttribute("sequencing_audit"));
				} 
				if (elDebug.HasAttribute("sequencing_detailed"))
				{
					this.SequencingDetailed = CommonFunctions.ConvertStringToBoolean(elDebug.GetAttribute("sequencing_detailed"));
				} 
				if (elDebug.HasAttribute("sequencing_simple"))
				{
					this.SequencingSimple = CommonFunctions.ConvertStringToBoolean(elDebug.GetAttribute("sequencing_simple"));
				} 
				if (elDebug.HasAttribute("look_ahead_audit"))
				{
					this.LookAheadAudit = CommonFunctions.ConvertStringToBoolean(elDebug.GetAttribute("look_ahead_audit"));
				} 
				if (elDebug.HasAttribute("look_ahead_detailed"))
				{
					this.LookAheadDetailed = CommonFunctions.ConvertStringToBoolean(elDebug.GetAttribute("look_ahead_detailed"));
				} 
				if (elDebug.HasAttribute("include_timestamps")) 
				{
					this.IncludeTimestamps = CommonFunctions.ConvertStringToBoolean(elDebug.GetAttribute("include_timestamps"));
				}
			}
		}

		/// <summary>Transform this object into an XML element</summary>
		/// <param name="doc">Document that this element will be a part of</param>
		/// <returns>The resulting element</returns>
		public System.Xml.XmlElement ToXmlElement(XmlDocument doc)
		{
			// Every flag is written whether set or not, so reading this element back through
			// InitializeFromXML overwrites all ten fields.
			System.Xml.XmlElement el = doc.CreateElement("debugtocapture");
			// bool.ToString() yields "True" or "False", capitalized, not the lowercase forms shown
			// in the summary.
			el.SetAttribute("control_audit", this.ControlAudit.ToString());
			el.SetAttribute("control_detailed", this.ControlDetailed.ToString());
			el.SetAttribute("rte_audit", this.RteAudit.ToString());
			el.SetAttribute("rte_detailed", this.RteDetailed.ToString());
			el.SetAttribute("sequencing_audit", this.SequencingAudit.ToString());
			el.SetAttribute("sequencing_detailed", this.SequencingDetailed.ToString());
			el.SetAttribute("sequencing_simple", this.SequencingSimple.ToString());
			el.SetAttribute("look_ahead_audit", this.LookAheadAudit.ToString());
			el.SetAttribute("look_ahead_detailed", this.LookAheadDetailed.ToString());
			el.SetAttribute("include_timestamps", this.IncludeTimestamps.ToString());
			return el;
		}


		#region Properties
		/// <summary>ControlAudit</summary>
		public bool ControlAudit
		{
			// The properties are plain pass-throughs, but InitializeFromXML assigns through them,
			// so any check added to a setter also runs while reading XML.
			get { return this.controlAudit; }
			set { this.controlAudit = value; }
		}

		/// <summary>ControlDetailed</summary>
		public bool ControlDetailed
		{
			get { return this.controlDetailed; }
			set { this.controlDetailed = value; }
		}

		/// <summary>RteAudit</summary>
		public bool RteAudit
		{
			get { return this.rteAudit; }
			set { this.rteAudit = value; }
		}

		/// <summary>RteDetailed</summary>
		public bool RteDetailed 
		{
			get { return this.rteDetailed; }
			set { this.rteDetailed = value; }
		}

		/// <summary>SequencingAudit</summary>
		public bool SequencingAudit
		{
			get { return this.sequencingAudit; }
			set { this.sequencingAudit = value; }
		}

		/// <summary>SequencingDetailed</summary>
		public bool SequencingDetailed
		{
			get { return this.sequencingDetailed; }
			set { this.sequencingDetailed = value; }
		}

		/// <summary>SequencingSimple</summary>
		public bool SequencingSimple
		{
			get { return this.sequencingSimple; }
			set { this.sequencingSimple = value; }
		}

		/// <summary>LookAheadAudit</summary>
		public bool LookAheadAudit
		{
			get { return this.lookAheadAudit; }
			set { this.lookAheadAudit = value; }
		}

		/// <summary>LookAheadDetailed</summary>
		public bool LookAheadDetailed
		{
			get { return this.lookAheadDetailed; }
			set { this.lookAheadDetailed = value; }
		}

		/// <summary>IncludeTimestamps</summary>
		public bool IncludeTimestamps
		{
			get { return this.includeTimestamps; }
			set { this.includeTimestamps = value; }
		}
		#endregion
	}
}
