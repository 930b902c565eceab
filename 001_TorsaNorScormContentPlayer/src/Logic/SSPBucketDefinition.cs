/*
 * Describes one shared storage bucket read from a manifest element, and writes it back out as a
 * JavaScript constructor call or an XML element. Parsing records most problems as parser warnings
 * and carries on with truncated, rounded or default values. The only throw is for a requested or
 * minimum size above uint.MaxValue. Clone copies the parsed fields into a new instance built with
 * the empty constructor.
 */
using System;
using System.Text;
using TorsaNor.ScormContentPlayer.Logic.Helpers;

namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable]
	public class SSPBucketDefinition : ScormContentPlayerObject
	{
		public SSPBucketDefinition(System.Xml.XmlElement elBucket)
		{
			//
			// bucketID - Required
			// 
			if (elBucket.HasAttribute("bucketID"))
			{
				// Identifiers longer than 4000 characters are cut to that length with a warning;
				// an empty identifier is kept but also gets a warning.
				Identifier = XmlFunctions.GetIdentifierStringAttribute(elBucket, "bucketID");
				if (Identifier.Length == 0)
				{
					AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SSPEmptyBucketIdError)));
				}

				//
				// bucketID too long
				//
				if (Identifier.Length > 4000)
				{
					Identifier = Identifier.Substring(0, 4000);
					AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SSPBucketIdTooLongError), "SSP Bucket Identifier", 4000));
				}
			}
			else
			{
				// A missing bucketID leaves Identifier as the empty string from its initializer.
				AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SSPMissingRequiredError), "bucketID attribute"));
			}

			//
			// bucketType - Optional
			// 
			if (elBucket.HasAttribute("bucketType"))
			{
				// Bucket types longer than 3000 characters are cut to that length.
				BucketType = elBucket.GetAttribute("bucketType");

				//
				// bucketType too long
				//
				if (BucketType.Length > 3000)
				{
					BucketType = BucketType.Substring(0, 3000);
					AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SSPBucketIdTooLongError), "SSP Bucket Type", 3000));
				}
			}

			//
			// persistence - Optional
			// 
			if (elBucket.HasAttribute("persistence"))
			{
				try
				{
					// An unparsable persistence value gets a warning, and the LEARNER default from
					// the field initializer stays.
					Persistence = new SSPPersistence(elBucket.GetAttribute("persistence"));
				}
				catch (ManifestFormatException ex)
				{
					AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "ssp persistence", ex.Message));
				}
			}

			//
			// size element - Required
			// 
			var elSize = XmlFunctions.GetImmediateChildByName(elBucket, "size");
			// When the size element is absent, both sizes stay 0, Reducible stays false and only a
			// warning is added.
			if (elSize != null)
			{
				//
				// requested - Required
				// 
				if (elSize.HasAttribute("requested"))
				{
					try
					{
						SizeRequested = XmlFunctions.GetLongAttribute(elSize, "requested");

						// Negative sizes get a warning but are kept.
						if (SizeRequested < 0)
						{
							AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "SSP requested size", "cannot be less than 0"));
						}

						//
						// requested - SSP spec requires bucket size to be an even number
						//
						if (SizeRequested % 2 != 0)
						{
							// Odd sizes are raised by one, so 1249 becomes 1250. A negative odd
							// size moves toward zero: -3 % 2 is -1, so -3 becomes -2.
							AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SSPBucketOddNumberError),
								"requested", Identifier, SizeRequested, SizeRequested + 1));

							SizeRequested = SizeRequested + 1;
						}
					}
					catch (ManifestFormatException ex)
					{
						// A parse failure leaves SizeRequested at 0.
						AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "SSP requested size", ex.Message));
					}
				}
				else
				{
					AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SSPMissingRequiredError), "requested size attribute"));
				}

				//
				// minimum - Optional
				// 
				if (elSize.HasAttribute("minimum"))
				{
					try
					{
						SizeMin = XmlFunctions.GetLongAttribute(elSize, "minimum");
						if (SizeMin < 0)
						{
							AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "SSP minimum size", "cannot be less than 0"));
						}
						//
						// minimum - SSP spec requires bucket size to be an even number
						//
						if (SizeMin % 2 != 0)
						{
							AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SSPBucketOddNumberError), "minimum", Identifier, SizeMin, SizeMin + 1));

							// Same rounding as the requested size: 625 becomes 626.
							SizeMin = SizeMin + 1;
						}
					}
					catch (ManifestFormatException ex)
					{
						AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "SSP minimum size", ex.Message));
					}
				}

				// Checked after rounding, so a requested size of 4294967295 becomes 4294967296 and
				// throws here; when the size element is missing this check never runs.
				if (SizeRequested > uint.MaxValue || SizeMin > uint.MaxValue)
				{
					throw new ManifestFormatException(
						Integration.Implementation.GetString("A requested or minimum size for an SSP bucket can not exceed {0}",
						uint.MaxValue));
				}

				//
				// reducible - Optional
				// 
				if (elSize.HasAttribute("reducible"))
				{
					try
					{
						// Reducible stays false when the attribute is absent or invalid.
						Reducible = XmlFunctions.GetBooleanAttribute(elSize, "reducible");
					}
					catch (ScormContentPlayerApplicationException ex)
					{
						AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "SSP Size Reducible Attribute", ex.Message));
					}
				}
			}
			else
			{
				AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SSPMissingRequiredError), "size element"));
			}
		}

		/// <summary>
		/// Simple, ctor for building one from whole cloth
		/// </summary>
		public SSPBucketDefinition()
		{
		}

		/// <summary>
		/// Create a clone
		/// </summary>
		/// <returns>Clone</returns>
		public SSPBucketDefinition Clone()
		{
			var retVal = new SSPBucketDefinition();

			// The helper takes the target first and the source second.
			CopyPropertiesFromOneObjectToAnother(retVal, this);

			return retVal;
		}

		/// <summary>
		/// Copies six properties. ScormObjectId is not among them, so a clone starts with it null.
		/// </summary>
		private static void CopyPropertiesFromOneObjectToAnother(SSPBucketDefinition to, SSPBucketDefinition from)
		{
			to.Identifier = from.Identifier;
			to.BucketType = from.BucketType;
			to.Persistence = from.Persistence;
			to.SizeMin = from.SizeMin;
			to.SizeRequested = from.SizeRequested;
			to.Reducible = from.Reducible;
		}

		/// <summary>
		/// Renders this ssp bucket definition as a JavaScript Object
		/// </summary>
		/// <param name="tabPrefix">White space to prepend to each line</param>
		public override string ToJavaScriptObject(string tabPrefix)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("new SSPBucketDefinition (\r\n");
			// Arguments are indented one tab deeper than the caller's prefix, and the closing
			// parenthesis uses the same deeper prefix.
			tabPrefix += "\t";
			// Values are passed by position in this fixed order, so reordering these lines changes
			// which value lands in which argument.
			sb.Append(tabPrefix + JavaScript.Write(Identifier) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(BucketType) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(Persistence.ToString()) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(SizeMin) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(SizeRequested) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(Reducible) + "\r\n");
			sb.Append(tabPrefix + ")");

			return sb.ToString();
		}

		/// <summary>
		/// Example of serialization from actual manifest:
		/// <cp:scaledSize bucketID="RTD.2.4" bucketType="Bookmark" persistence="learner">
		/// <cp:size requested="1250" minimum="1250" reducible="false"/>
		/// </cp:scaledSize>
		/// </summary>
		public System.Xml.XmlElement ToXmlElement(String elName, String ns, System.Xml.XmlDocument doc)
		{
			var retVal = doc.CreateElement(elName, ns);
			// All three attributes are written even when the source lacked them, using the
			// empty-string and LEARNER defaults.
			retVal.SetAttribute("bucketID", Identifier);
			retVal.SetAttribute("bucketType", BucketType);
			retVal.SetAttribute("persistence", Persistence.ToString());
			// The size child always uses the fixed "imsssp" namespace, not ns.
			var sizeEl = doc.CreateElement("size", "imsssp");
			// Minimum is written even when it was never given, as 0; Reducible appears as "True"
			// or "False".
			sizeEl.SetAttribute("minimum", SizeMin.ToString());
			sizeEl.SetAttribute("requested", SizeRequested.ToString());
			sizeEl.SetAttribute("reducible", Reducible.ToString());
			retVal.AppendChild(sizeEl);

			return retVal;
		}

		private string scormObjectId;
		public string ScormObjectId
		{
			get { return scormObjectId; }
			set { this.scormObjectId = value; }
		}

		private string identifier = "";
		public string Identifier
		{
			get { return identifier; }
			set { this.identifier = value; }
		}

		/// <summary>
		/// Default that stays when the manifest has no persistence attribute or an invalid one.
		/// </summary>
		private SSPPersistence persistence = new SSPPersistence(SSPPersistenceValue.LEARNER);
		public SSPPersistence Persistence
		{
			get { return persistence; }
			set { this.persistence = value; }
		}

		private string bucketType = "";
		public string BucketType
		{
			get { return bucketType; }
			set { this.bucketType = value; }
		}

		private long sizeMin;
		public long SizeMin
		{
			get { return sizeMin; }
			set { this.sizeMin = value; }
		}

		private long sizeRequested;
		public long SizeRequested
		{
			get { return sizeRequested; }
			set { this.sizeRequested = value; }
		}

		private bool reducible;
		public bool Reducible
		{
			get { return reducible; }
			set { this.reducible = value; }
		}
	}
}
