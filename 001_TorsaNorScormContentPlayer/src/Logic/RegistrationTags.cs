/*
 * Holds learner, package and registration tag lists and renders them as one JSON object through
 * ToString.
 */
using System;
using System.Collections;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic
{
	//Marked serializable so that it can appear in Session
	[Serializable]
	public struct RegistrationTags
	{
        private static readonly JsonConverter _jsonConverter = new JsonConverter();
		public static RegistrationTags EMPTY;
		/// <summary>
		/// EMPTY uses null lists while DELETE_ALL uses empty lists, so the two can be told apart by
		/// null versus empty. The field initializer for _jsonConverter runs before this body.
		/// </summary>
		static RegistrationTags()
		{
			EMPTY = new RegistrationTags(null,null,null);
			DELETE_ALL = new RegistrationTags(new ArrayList(), new ArrayList(), new ArrayList());
		}

		public static RegistrationTags DELETE_ALL;

		public ArrayList LearnerTags;
		public ArrayList PackageTags;
		public ArrayList RegTags;

		public RegistrationTags(ArrayList learnerTags, ArrayList packageTags, ArrayList registrationTags)
		{
			this.LearnerTags = learnerTags;
			this.PackageTags = packageTags;
			this.RegTags = registrationTags;
		}

		public RegistrationTags(XmlElement elLearner)
		{
			this.LearnerTags = null;
			this.PackageTags = null;
			this.RegTags = null;
		}

		public XmlElement ToXmlElement(XmlDocument doc)
		{
			XmlElement el = doc.CreateElement("tagSet");

			return el;
		}

		public override string ToString()
		{
			// Keys are written in a fixed order, and each list is serialized by the shared
			// JsonConverter, e.g. {"LearnerTags":...,"PackageTags":...,"RegTags":...}.
			return "{\"LearnerTags\":" + _jsonConverter.SerializeToJSON(LearnerTags) + ",\"PackageTags\":" + _jsonConverter.SerializeToJSON(PackageTags) + ",\"RegTags\":" + _jsonConverter.SerializeToJSON(RegTags) + "}";
		}
	}
}
