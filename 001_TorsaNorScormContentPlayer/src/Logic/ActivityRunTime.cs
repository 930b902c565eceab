/*
 * Holds one activity's run-time tracking state and converts it between several forms. That state
 * covers completion, success, scores, location, suspend data, times, learner preferences,
 * comments, interactions and objectives. Constructors build it from defaults, from a copy, from an
 * objective list, from a persisted XML element or from a TinCan registration summary. The two
 * Update overloads overwrite it from XML or from a RuntimeSchema, and ApplyTinCanResult merges in
 * a TinCan result. ToXmlElement writes the same attribute names the XML constructor reads, and
 * ToJavaScriptObject emits a positional constructor call. Numeric fields use double.MinValue to
 * mean "not set", and both the writer and the readers keep to that.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using Score = TorsaNor.ScormContentPlayer.Logic.TinCan.Score;

namespace TorsaNor.ScormContentPlayer.Logic {
	//ActivityRuntime
	[Serializable()]
	public class ActivityRunTime : ScormContentPlayerObject {
		/// <summary>
		/// InitializeAudioLevel chooses between these defaults: 50.0 when the learning standard is
		/// SCORM 1.2, and 1.0 for every other standard.
		/// </summary>
		private const double DEFAULT_AUDIO_LEVEL_SCORM_2004 = 1.0,
							 DEFAULT_AUDIO_LEVEL_SCORM_12 = 50.0;
		private string scormActivityId;
		private CompletionStatus completionStatus = new CompletionStatus(CompletionStatusValue.Unknown);
		private Credit credit = new Credit(CreditTypeValue.Credit);
		private Entry entry = new Entry(EntryTypeValue.AbInitio);
		private Exit exit = new Exit(ExitTypeValue.Unknown);
		/// <summary>
		/// Both start as null under the parameterless constructor, so every writer must check for
		/// null before calling ToString on them.
		/// </summary>
		private BinaryString location, suspendData;
		private Mode mode = new Mode(ModeValue.Normal);
		/// <summary>
		/// double.MinValue marks a value as unknown. ToXmlElement leaves out these attributes while
		/// they hold the marker, and the XML constructor puts the marker back when an attribute is
		/// absent.
		/// </summary>
		private double progressMeasure = double.MinValue,
					   scoreRaw = double.MinValue,
					   scoreMax = double.MinValue,
					   scoreMin = double.MinValue,
					   scoreScaled = double.MinValue;
		private SuccessStatus successStatus = new SuccessStatus(SuccessStatusValue.Unknown);
		private ScormTimeSpan totalTime = new ScormTimeSpan(0);
		private ScormTimeSpan totalTimeTracked = new ScormTimeSpan(0);
		/// <summary>
		/// The same marker means the audio level has not been initialized yet. The AudioLevel
		/// getter throws until a real value is set.
		/// </summary>
		private double audioLevel = double.MinValue;
		private string languagePreference = "";
		private double deliverySpeed = 1.0;
		private int audioCaptioning = 0;

		//Public Fields
		public ActivityRunTimeComment[] Comments = new ActivityRunTimeComment[0],
										CommentsFromLMS = new ActivityRunTimeComment[0];
		public ActivityRunTimeInteraction[] Interactions = new ActivityRunTimeInteraction[0];
		public ActivityRunTimeObjective[] Objectives = new ActivityRunTimeObjective[0];

		//Constructor
		public ActivityRunTime() { }

		//Copy Constructor.
		public ActivityRunTime (ActivityRunTime other) {
			// The status wrappers are rebuilt from their Value, so the copy does not share those
			// instances with other. Location and SuspendData are assigned by reference.
			ScormActivityId = other.ScormActivityId;
			CompletionStatus = new CompletionStatus(other.CompletionStatus.Value); ;
			Credit = new Credit(other.Credit.Value); ;
			Entry = new Entry(other.Entry.Value); ;
			Exit = new Exit(other.Exit.Value); ;
			Location = other.Location;
			Mode = new Mode(other.Mode.Value); ;
			ProgressMeasure = other.ProgressMeasure;
			ScoreMax = other.ScoreMax;
			ScoreMin = other.ScoreMin;
			ScoreRaw = other.ScoreRaw;
			ScoreScaled = other.ScoreScaled;
			SuccessStatus = new SuccessStatus(other.SuccessStatus.Value); ;
			SuspendData = other.SuspendData;
			TotalTime = new ScormTimeSpan(other.TotalTime.Value);
			TotalTimeTracked = new ScormTimeSpan(other.TotalTimeTracked);
			AudioLevel = other.AudioLevel;
			LanguagePreference = other.LanguagePreference;
			DeliverySpeed = other.DeliverySpeed;
			AudioCaptioning = other.AudioCaptioning;

			// New arrays are filled through each element type's copy constructor, so the copy's
			// child objects are separate instances from the source's.
			Comments = new ActivityRunTimeComment[other.Comments.Length];
			for (int i = 0; i < other.Comments.Length; i++) {
				Comments[i] = new ActivityRunTimeComment(other.Comments[i]);
			}
			CommentsFromLMS = new ActivityRunTimeComment[other.CommentsFromLMS.Length];
			for (int i = 0; i < other.CommentsFromLMS.Length; i++) {
				CommentsFromLMS[i] = new ActivityRunTimeComment(other.CommentsFromLMS[i]);
			}
			Interactions = new ActivityRunTimeInteraction[other.Interactions.Length];
			for (int i = 0; i < other.Interactions.Length; i++) {
				Interactions[i] = new ActivityRunTimeInteraction(other.Interactions[i]);
			}
			Objectives = new ActivityRunTimeObjective[other.Objectives.Length];
			for (int i = 0; i < other.Objectives.Length; i++) {
				Objectives[i] = new ActivityRunTimeObjective(other.Objectives[i]);
			}
		}

		/// <summary>
		/// When forCredit is false, the run time is marked NoCredit and put in Browse mode.
		/// Otherwise the field defaults stay: Credit and Normal.
		/// </summary>
		public ActivityRunTime (ActivityObjective[] activityObjectives, bool forCredit) {
			if (!forCredit) {
				Credit = new Credit(CreditTypeValue.NoCredit);
				Mode = new Mode(ModeValue.Browse);
			}

			ArrayList objectives = new ArrayList();
			foreach (ActivityObjective ao in activityObjectives) {
				// Objectives with an empty Identifier are dropped. For example, three objectives
				// where one has "" produce a two-element array.
				if (ao.Identifier.Length > 0) {
					objectives.Add(new ActivityRunTimeObjective(ao));
				}
			}
			Objectives = (ActivityRunTimeObjective[]) objectives.ToArray(typeof(ActivityRunTimeObjective));
		}//end ActivityRunTime()

		//XML Constructor
		public ActivityRunTime(XmlElement elActivityRT) {
			if (elActivityRT != null) {
				if (elActivityRT.HasAttribute("CompletionStatus")) {
					// Status values are stored as integers, matching the (int) casts in
					// ToXmlElement. Int32.Parse throws FormatException on text that is not a
					// number.
					CompletionStatus = new CompletionStatus(Int32.Parse(elActivityRT.GetAttribute("CompletionStatus")));
				}
				if (elActivityRT.HasAttribute("Credit")) {
					Credit = new Credit(Int32.Parse(elActivityRT.GetAttribute("Credit")));
				}
				if (elActivityRT.HasAttribute("Entry")) {
					Entry = new Entry(Int32.Parse(elActivityRT.GetAttribute("Entry")));
				}
				if (elActivityRT.HasAttribute("Exit")) {
					Exit = new Exit(Int32.Parse(elActivityRT.GetAttribute("Exit")));
				}
				if (elActivityRT.HasAttribute("Location")) {
					Location = new BinaryString(elActivityRT.GetAttribute("Location"));
				} else {
					// An absent Location becomes BinaryString.NULL. An absent SuspendData becomes
					// an empty BinaryString instead.
					Location = BinaryString.NULL;
				}
				if (elActivityRT.HasAttribute("Mode")) {
					Mode = new Mode(Int32.Parse(elActivityRT.GetAttribute("Mode")));
				}
				if (elActivityRT.HasAttribute("ProgressMeasure")) {
					// A new NumberFormatInfo is culture-invariant, so "0.5" parses the same way on
					// every machine. This matches the InvariantCulture formatting that
					// ToXmlElement uses.
					ProgressMeasure = Double.Parse(elActivityRT.GetAttribute("ProgressMeasure"), NumberStyles.Any, new NumberFormatInfo());
				} else {
					ProgressMeasure = Double.MinValue;
				}
				if (elActivityRT.HasAttribute("ScoreRaw")) {
					ScoreRaw = Double.Parse(elActivityRT.GetAttribute("ScoreRaw"), NumberStyles.Any, new NumberFormatInfo());
				} else {
					ScoreRaw = Double.MinValue;
				}
				if (elActivityRT.HasAttribute("ScoreMin")) {
					ScoreMin = Double.Parse(elActivityRT.GetAttribute("ScoreMin"), NumberStyles.Any, new NumberFormatInfo());
				} else {
					ScoreMin = Double.MinValue;
				}
				if (elActivityRT.HasAttribute("ScoreMax")) {
					ScoreMax = Double.Parse(elActivityRT.GetAttribute("ScoreMax"), NumberStyles.Any, new NumberFormatInfo());
				} else {
					ScoreMax = Double.MinValue;
				}
				if (elActivityRT.HasAttribute("ScoreScaled")) {
					ScoreScaled = Double.Parse(elActivityRT.GetAttribute("ScoreScaled"), NumberStyles.Any, new NumberFormatInfo());
				} else {
					ScoreScaled = Double.MinValue;
				}
				if (elActivityRT.HasAttribute("SuccessStatus")) {
					SuccessStatus = new SuccessStatus(Int32.Parse(elActivityRT.GetAttribute("SuccessStatus")));
				}
				if (elActivityRT.HasAttribute("SuspendData")) {
					// The decode call runs on the element before the attribute is read, so
					// SuspendData receives whatever the element holds after that call.
					ScormRuntimeUpdateRequest.DecodeActivitySuspendDataIfNecessary(elActivityRT);
					SuspendData = new BinaryString(elActivityRT.GetAttribute("SuspendData"));
				} else {
					SuspendData = new BinaryString("");
				}
				if (elActivityRT.HasAttribute("TotalTime")) {
					TotalTime = new ScormTimeSpan(Int64.Parse(elActivityRT.GetAttribute("TotalTime")));
				}
				if (elActivityRT.HasAttribute("TotalTimeTracked")) {
					TotalTimeTracked = new ScormTimeSpan(Int64.Parse(elActivityRT.GetAttribute("TotalTimeTracked")));
				}
				// When the attribute is absent, the audio level stays unset, and reading
				// AudioLevel throws until it is set.
				if (elActivityRT.HasAttribute("AudioLevel")) {
					AudioLevel = Double.Parse(elActivityRT.GetAttribute("AudioLevel"), NumberStyles.Any, new NumberFormatInfo());
				}
				if (elActivityRT.HasAttribute("LanguagePreference")) {
					LanguagePreference = elActivityRT.GetAttribute("LanguagePreference");
				}
				if (elActivityRT.HasAttribute("DeliverySpeed")) {
					DeliverySpeed = Double.Parse(elActivityRT.GetAttribute("DeliverySpeed"), NumberStyles.Any, new NumberFormatInfo());
				}
				if (elActivityRT.HasAttribute("AudioCaptioning")) {
					AudioCaptioning = Int32.Parse(elActivityRT.GetAttribute("AudioCaptioning"));
				}

				//Interactions
				Interactions = ParseInteractions(elActivityRT);


				//Objectives
				ArrayList objXntNodes = XmlFunctions.GetImmediateChildrenByName(elActivityRT, "ActivityRunTimeObjective");
				// The list is filled with nulls first so that entries can be assigned by Index.
				// Indices must fall in 0..count-1, or the ArrayList indexer throws. For example,
				// elements with Index 1 and then Index 0 end up as [obj0, obj1]. A duplicate index
				// leaves some slot null.
				ArrayList objectives = new ArrayList(objXntNodes.Count);
				for (int i = 0; i < objXntNodes.Count; i++) {
					objectives.Add(null);
				}

				foreach (XmlElement objXnt in objXntNodes) {
					ActivityRunTimeObjective objective = new ActivityRunTimeObjective(objXnt);
					int index = Int32.Parse(objXnt.GetAttribute("Index"));
					objectives[index] = objective;
				}

				Objectives = (ActivityRunTimeObjective[])objectives.ToArray(typeof(ActivityRunTimeObjective));

				//Comments.
				{
					// Learner and LMS comments share one Index sequence, because ToXmlElement
					// numbers them continuously. Each slot 0..count-1 must be filled, since the
					// FromLms flag read back for every slot is unboxed to bool.
					ArrayList localCommentXmlNodes = XmlFunctions.GetImmediateChildrenByName(elActivityRT, "ActivityRunTimeComment");
					ArrayList tmpComments = new ArrayList(localCommentXmlNodes.Count);
					ArrayList tmpCommentsFromLms = new ArrayList(localCommentXmlNodes.Count);
					for (int i = 0; i < localCommentXmlNodes.Count; i++) {
						tmpComments.Add(null);
						tmpCommentsFromLms.Add(null);
					}

					foreach (XmlElement commentXml in localCommentXmlNodes) {
						ActivityRunTimeComment comment = new ActivityRunTimeComment(commentXml);
						int index = Int32.Parse(commentXml.GetAttribute("Index"));
						bool fromLms = CommonFunctions.ConvertStringToBoolean(commentXml.GetAttribute("FromLms"));
						tmpComments[index] = comment;
						tmpCommentsFromLms[index] = fromLms;
					}

					ArrayList learnerComments = new ArrayList();
					ArrayList lmsComments = new ArrayList();
					// The loop walks in Index order, so each group keeps its relative order. For
					// example, indices 0 and 1 learner plus 2 LMS give Comments=[c0,c1] and
					// CommentsFromLMS=[c2].
					for (int i = 0; i < tmpComments.Count; i++) {
						if ((bool)tmpCommentsFromLms[i]) {
							lmsComments.Add(tmpComments[i]);
						} else {
							learnerComments.Add(tmpComments[i]);
						}

					}
					Comments = (ActivityRunTimeComment[])learnerComments.ToArray(typeof(ActivityRunTimeComment));
					CommentsFromLMS = (ActivityRunTimeComment[])lmsComments.ToArray(typeof(ActivityRunTimeComment));
				}
			}
		}

		/// <summary>
		/// Only the parts of the result that are present overwrite state. A missing Completion,
		/// Success or Score leaves the stored values as they are.
		/// </summary>
		public void ApplyTinCanResult(Result result) {
			if (result.Completion != null) {
				CompletionStatus completionStatus = result.Completion.Value
					                                    ? new CompletionStatus(CompletionStatusValue.Completed)
					                                    : new CompletionStatus(CompletionStatusValue.Incomplete);
				CompletionStatus = completionStatus;
			}

			if (result.Success != null) {
				SuccessStatus successStatus = result.Success.Value
					                              ? new SuccessStatus(SuccessStatusValue.Passed)
					                              : new SuccessStatus(SuccessStatusValue.Failed);
				SuccessStatus = successStatus;
			}

			// processedScore is set when raw, min and max are all supplied but scaled is not, so
			// scaled must be derived.
			bool processedScore = false;
			if (result.Score != null) {
				Score resultScore = result.Score;
				if (resultScore.Scaled != null)
					ScoreScaled = (double) resultScore.Scaled;
				if (resultScore.Raw != null)
					ScoreRaw = (double) resultScore.Raw;
				if (resultScore.Min != null)
					ScoreMin = (double) resultScore.Min;
				if (resultScore.Max != null)
					ScoreMax = (double) resultScore.Max;
				if (resultScore.Scaled == null && resultScore.Raw != null && resultScore.Max != null && resultScore.Min != null) {
					processedScore = true;
				}
			}

			// Scaled is derived when processedScore is set, or when no scaled score is stored but
			// a raw score is. It is computed only if min and max are known and differ, which
			// avoids dividing by zero. Example: raw 30, min 10, max 50 gives (30-10)/(50-10) =
			// 0.5.
			if (processedScore
			    || (ScoreScaled == double.MinValue && scoreRaw != double.MinValue)) {
				double tmpScoreMin = ScoreMin;
				double tmpScoreMax = ScoreMax;
				double tmpScoreRaw = ScoreRaw;
				bool scoreRawKnown = (tmpScoreRaw != double.MinValue);
				bool scoreBoundsKnown = tmpScoreMin != double.MinValue
				                        && tmpScoreMax != double.MinValue
				                        && tmpScoreMin != tmpScoreMax;
				if (scoreRawKnown && scoreBoundsKnown) {
					ScoreScaled = (tmpScoreRaw - tmpScoreMin)/(tmpScoreMax - tmpScoreMin);
				}
			}

			// The duration replaces TotalTimeTracked rather than adding to it. Values under 100
			// are ignored. Since this class builds ScormTimeSpan from seconds×100, that threshold
			// is one second.
			if (!string.IsNullOrEmpty(result.Duration)) {
				Iso8601TimeSpan tinCanTimeSpan = new Iso8601TimeSpan(result.Duration, false);
				if (tinCanTimeSpan.Value >= 100) {
					TotalTimeTracked = new ScormTimeSpan(tinCanTimeSpan.Value);
				}
			}
		}

		/// <summary>
		/// The audio level is initialized first so that a later read of AudioLevel does not throw.
		/// The summary's score is divided by 100 into the scaled range, so 85 becomes 0.85, and
		/// tracked seconds are multiplied by 100.
		/// </summary>
		public ActivityRunTime(RegistrationSummary tinCanRegistrationSummary, LearningStandard learningStandard) {
            InitializeAudioLevel(learningStandard);

            CompletionStatus = new CompletionStatus(tinCanRegistrationSummary.CompletionStatus);
			if(tinCanRegistrationSummary.ScoreIsKnown){
				this.ScoreScaled = ((double)tinCanRegistrationSummary.Score)/100.0;
			}
			SuccessStatus = new SuccessStatus(tinCanRegistrationSummary.SuccessStatus);
			TotalTimeTracked = new ScormTimeSpan(tinCanRegistrationSummary.TotalSecondsTracked * 100);
		}
		
		//JavaScript Constructor.
		public override string ToJavaScriptObject(string tabPrefix) {
			StringBuilder script = new StringBuilder();
			script.Append("new ActivityRunTime (\r\n");
			tabPrefix += "\t";
			script.Append(tabPrefix + JavaScript.Write(CompletionStatus.ToString()) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(Credit.ToString()) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(Entry.ToString()) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(Exit.ToString()) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(Location) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(Mode.ToString()) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(ProgressMeasure) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(ScoreRaw) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(ScoreMax) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(ScoreMin) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(ScoreScaled) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(SuccessStatus.ToString()) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(SuspendData) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(TotalTime) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(TotalTimeTracked) + ", \r\n");
			// The AudioLevel getter throws when the level is uninitialized, so this serialization
			// needs it to be set.
			script.Append(tabPrefix + JavaScript.Write(AudioLevel) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(LanguagePreference) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(DeliverySpeed) + ", \r\n");
			script.Append(tabPrefix + JavaScript.Write(AudioCaptioning) + ", \r\n");
			script.Append(JavaScript.WriteCollectionAsArray(Comments, tabPrefix) + ", \r\n");
			script.Append(JavaScript.WriteCollectionAsArray(CommentsFromLMS, tabPrefix) + ", \r\n");
			script.Append(JavaScript.WriteCollectionAsArray(Interactions, tabPrefix) + ", \r\n");
			script.Append(JavaScript.WriteCollectionAsArray(Objectives, tabPrefix) + "\r\n");
			script.Append(tabPrefix + ")");
			return script.ToString();
		}

        /// <summary>
        /// Writes the attribute and child-element layout that the XML constructor reads back.
        /// Optional values are left out rather than written as markers.
        /// </summary>
        public XmlElement ToXmlElement(XmlDocument doc, String activityId) {
			XmlElement activityRT = doc.CreateElement("ActivityRunTime");
			activityRT.SetAttribute("ActivityId", activityId);
			activityRT.SetAttribute("CompletionStatus", ((int)CompletionStatus.Value).ToString());
			activityRT.SetAttribute("Credit", ((int)Credit.Value).ToString());
			activityRT.SetAttribute("Entry", ((int)Entry.Value).ToString());
			activityRT.SetAttribute("Exit", ((int)Exit.Value).ToString());

			// Location is written only when it is non-empty, using its XML-safe form. On reading,
			// the missing attribute becomes BinaryString.NULL.
			if (Location != null && Location.ToString() != null && Location.ToString().Length > 0) {
				activityRT.SetAttribute("Location", Location.ToXmlSafeString());
			}
			
			activityRT.SetAttribute("Mode", ((int)Mode.Value).ToString());

			// Each score or progress value still at the double.MinValue marker is left out, and
			// the reader turns that absence back into the marker.
			if (ProgressMeasure != double.MinValue) {
				activityRT.SetAttribute("ProgressMeasure", ProgressMeasure.ToString(CultureInfo.InvariantCulture));
			}
			if (ScoreRaw != double.MinValue) {
				activityRT.SetAttribute("ScoreRaw", ScoreRaw.ToString(CultureInfo.InvariantCulture));
			}
			if (ScoreMin != double.MinValue) {
				activityRT.SetAttribute("ScoreMin", ScoreMin.ToString(CultureInfo.InvariantCulture));
			}
			if (ScoreMax != double.MinValue) {
				activityRT.SetAttribute("ScoreMax", ScoreMax.ToString(CultureInfo.InvariantCulture));
			}
			if (ScoreScaled != double.MinValue) {
				activityRT.SetAttribute("ScoreScaled", ScoreScaled.ToString(CultureInfo.InvariantCulture));
			}

			activityRT.SetAttribute("SuccessStatus", ((int)SuccessStatus.Value).ToString());

			if (SuspendData != null && SuspendData.ToString() != null && SuspendData.ToString().Length > 0) {
				activityRT.SetAttribute("SuspendData", SuspendData.ToXmlSafeString());
			}
			
			activityRT.SetAttribute("TotalTime", TotalTime.Value.ToString());
			activityRT.SetAttribute("TotalTimeTracked", TotalTimeTracked.Value.ToString());
			// AudioLevel is always written, so calling this method before the level is initialized
			// throws InvalidOperationException.
			activityRT.SetAttribute("AudioLevel", AudioLevel.ToString(CultureInfo.InvariantCulture));
			activityRT.SetAttribute("LanguagePreference", LanguagePreference);
			activityRT.SetAttribute("DeliverySpeed", DeliverySpeed.ToString(CultureInfo.InvariantCulture));
			activityRT.SetAttribute("AudioCaptioning", AudioCaptioning.ToString());

			// One counter spans both comment loops, so learner comments take indices 0..n-1 and
			// LMS comments continue from n. The XML constructor needs these unique indices to
			// rebuild both arrays.
			int idx = 0;
			{
				foreach (ActivityRunTimeComment comment in Comments) {
					bool fromLms = false;
					activityRT.AppendChild(comment.ToXmlElement(doc, activityId, idx++, fromLms));
				}
			}

			{
				foreach (ActivityRunTimeComment comment in CommentsFromLMS) {
					bool fromLms = true;
					activityRT.AppendChild(comment.ToXmlElement(doc, activityId, idx++, fromLms));
				}
			}

			

			{
				// Interactions and objectives each number their own Index from 0, matching what
				// ParseInteractions and the objective loop in the XML constructor expect.
				int i = 0;
				foreach (ActivityRunTimeInteraction interaction in Interactions) {
					activityRT.AppendChild(interaction.ToXmlElement(doc, activityId, i++));
				}
			}

			{
				int i = 0;
				foreach (ActivityRunTimeObjective objective in Objectives) {
					activityRT.AppendChild(objective.ToXmlElement(doc, activityId, i++));
				}
			}

			return activityRT;
		}

        /// <summary>
        /// When the bounds are unknown they default to 0..100. A raw score inside the bounds is
        /// scaled linearly. A raw score outside them falls back to raw/100 if it lies in 0..100,
        /// and otherwise the scaled score becomes unknown. Example: raw 75 with no bounds gives
        /// 0.75. Raw 50 with min 60 and max 120 is out of bounds, so it gives 0.5.
        /// </summary>
        public void NormalizeScaledScore() {
            double scaledScore;
            double minScore;
            double maxScore;

            if (scoreMax == double.MinValue) {
                maxScore = 100.0;
            } else {
                maxScore = scoreMax;
            }
            if (scoreMin == double.MinValue) {
                minScore = 0.0;
            } else {
                minScore = scoreMin;
            }

            if (scoreRaw == double.MinValue) {
                scaledScore = double.MinValue;
            } else {
                if (minScore != double.MinValue && maxScore != double.MinValue && scoreRaw >= minScore && scoreRaw <= maxScore) {

                    // If min and max are equal then rawScore cannot be out of bounds, the else block makes this check unnecessary,
                    // so that condition can be part of elif to avoid attempted division by zero.
                    if (scoreMin == maxScore) {
                        scaledScore = 1;
                    } else {
                        scaledScore = (scoreRaw - minScore) / (maxScore - minScore);
                    }
                } else if (scoreRaw >= 0.0 && scoreRaw <= 100.0) {
                    scaledScore = scoreRaw / 100.0;
                } else {
                    scaledScore = double.MinValue;
                }
            }

            // A known result is rounded to 7 decimal places, so 1/3 is stored as 0.3333333.
            if (scaledScore == double.MinValue) {
                scoreScaled = double.MinValue;
            } else {
                // Round to precision expected by xml schema
                ScoreScaled = Math.Round(scaledScore, 7);
            }
        }

		/// <summary>
		/// Each Add method copies the array into a list and builds a new array. AddObjective
		/// appends even a null argument, while AddInteraction skips null.
		/// </summary>
		public void AddObjective(ActivityRunTimeObjective o) {
			ArrayList tmpList = new ArrayList(this.Objectives);
			tmpList.Add(o);
			Objectives = tmpList.ToArray(typeof(ActivityRunTimeObjective)) as ActivityRunTimeObjective[];
		}

		public void AddInteraction(ActivityRunTimeInteraction i) {
			if (i != null) {
				ArrayList tmpList = new ArrayList(this.Interactions);
				tmpList.Add(i);
				Interactions = tmpList.ToArray(typeof(ActivityRunTimeInteraction)) as ActivityRunTimeInteraction[];
			}
		}

        /// <summary>
        /// The comment is routed to the LMS array or the learner array by its own FromLms flag, so
        /// c must not be null.
        /// </summary>
        public void AddComment(ActivityRunTimeComment c) {
			if (c.FromLms) {
				ArrayList tmp = new ArrayList(this.CommentsFromLMS);
				tmp.Add(c);
				CommentsFromLMS = tmp.ToArray(typeof(ActivityRunTimeComment)) as ActivityRunTimeComment[];
			} else {
				ArrayList tmp = new ArrayList(this.Comments);
				tmp.Add(c);
				Comments = tmp.ToArray(typeof(ActivityRunTimeComment)) as ActivityRunTimeComment[];
			}
		}
        
		/// <summary>
		/// Every scalar field is overwritten from the element, and each collection is cleared and
		/// rebuilt from child elements. SelectNodes returns those children in document order, not
		/// by any Index attribute.
		/// </summary>
		public void Update(XmlElement xmlRuntime) {
			CompletionStatus = new CompletionStatus(XmlFunctions.GetIntAttribute(xmlRuntime, "CompletionStatus"));
			Credit = new Credit(XmlFunctions.GetIntAttribute(xmlRuntime, "Credit"));
			Entry = new Entry(XmlFunctions.GetIntAttribute(xmlRuntime, "Entry"));
			Exit = new Exit(XmlFunctions.GetIntAttribute(xmlRuntime, "Exit"));
			Location = new BinaryString(XmlFunctions.GetStringAttribute(xmlRuntime, "Location"));
			Mode = new Mode(XmlFunctions.GetIntAttribute(xmlRuntime, "Mode"));
			ProgressMeasure = XmlFunctions.GetDoubleAttribute(xmlRuntime, "ProgressMeasure");
			ScoreRaw = XmlFunctions.GetDoubleAttribute(xmlRuntime, "ScoreRaw");
			ScoreMax = XmlFunctions.GetDoubleAttribute(xmlRuntime, "ScoreMax");
			ScoreMin = XmlFunctions.GetDoubleAttribute(xmlRuntime, "ScoreMin");
			ScoreScaled = XmlFunctions.GetDoubleAttribute(xmlRuntime, "ScoreScaled");
			SuccessStatus = new SuccessStatus(XmlFunctions.GetIntAttribute(xmlRuntime, "SuccessStatus"));
			SuspendData = new BinaryString(XmlFunctions.GetStringAttribute(xmlRuntime, "SuspendData"));
			TotalTime = new ScormTimeSpan(XmlFunctions.GetLongAttribute(xmlRuntime, "TotalTime"));
			TotalTimeTracked = new ScormTimeSpan(XmlFunctions.GetLongAttribute(xmlRuntime, "TotalTimeTracked"));
			AudioLevel = XmlFunctions.GetDoubleAttribute(xmlRuntime, "AudioLevel");
			LanguagePreference = XmlFunctions.GetStringAttribute(xmlRuntime, "LanguagePreference");
			DeliverySpeed = XmlFunctions.GetDoubleAttribute(xmlRuntime, "DeliverySpeed");
			AudioCaptioning = XmlFunctions.GetIntAttribute(xmlRuntime, "AudioCaptioning");

			Comments = new ActivityRunTimeComment[] { };
			CommentsFromLMS = new ActivityRunTimeComment[] { };
			foreach (XmlElement e in xmlRuntime.SelectNodes("ActivityRunTimeComment")) {
				AddComment(new ActivityRunTimeComment(e, true));
			}

			Objectives = new ActivityRunTimeObjective[] { };
			foreach (XmlElement e in xmlRuntime.SelectNodes("ActivityRunTimeObjective")) {
				AddObjective(new ActivityRunTimeObjective(e, true));
			}
			Interactions = new ActivityRunTimeInteraction[] { };
			foreach (XmlElement e in xmlRuntime.SelectNodes("ActivityRunTimeInteraction")) {
				AddInteraction(new ActivityRunTimeInteraction(e));
			}

		}//end Update()

		/// <summary>
		/// Most fields change only when the source string is non-empty. Exit, Mode and
		/// SuccessStatus are always replaced, built from "" + value so that a null becomes an empty
		/// string. Each collection is replaced only when its source list is non-null, so an empty
		/// list clears it.
		/// </summary>
		public void Update(RuntimeSchema src) {
			if (!String.IsNullOrEmpty(src.CompletionStatus)) {
				CompletionStatus = new CompletionStatus(src.CompletionStatus);
			}

			if (!String.IsNullOrEmpty(src.Credit)) {
				Credit = new Credit(src.Credit);
			}

			if (!String.IsNullOrEmpty(src.Entry)) {
				Entry = new Entry(src.Entry);
			}

			Exit = new Exit("" + src.Exit);

			if (!String.IsNullOrEmpty(src.Location)) {
				Location = new BinaryString(src.Location);
			}

			Mode = new Mode("" + src.Mode);

			if (!String.IsNullOrEmpty(src.ProgressMeasure)) {
				// InvariantInfo requires "." as the decimal separator, so "0.75" parses the same
				// on every machine.
				ProgressMeasure = Double.Parse(src.ProgressMeasure, NumberFormatInfo.InvariantInfo);
			}

			if (!String.IsNullOrEmpty(src.ScoreRaw)) {
				ScoreRaw = Double.Parse(src.ScoreRaw, NumberFormatInfo.InvariantInfo);
			}

			if (!String.IsNullOrEmpty(src.ScoreMax)) {
				ScoreMax = Double.Parse(src.ScoreMax, NumberFormatInfo.InvariantInfo);
			}

			if (!String.IsNullOrEmpty(src.ScoreMin)) {
				scoreMin = Double.Parse(src.ScoreMin, NumberFormatInfo.InvariantInfo);
			}

			if (!String.IsNullOrEmpty(src.ScoreScaled)) {
				scoreScaled = Double.Parse(src.ScoreScaled, NumberFormatInfo.InvariantInfo);
			}

			SuccessStatus = new SuccessStatus("" + src.SuccessStatus);

			if (!String.IsNullOrEmpty(src.SuspendData)) {
				SuspendData = new BinaryString(src.SuspendData);
			}

			if (!String.IsNullOrEmpty(src.TotalTime)) {
				TotalTime = new ScormTimeSpan(src.TotalTime);
			}

			if (!String.IsNullOrEmpty(src.TimeTracked)) {
				TotalTimeTracked = new ScormTimeSpan(src.TimeTracked);
			}

			if (!String.IsNullOrEmpty(src.ScoreScaled)) {
				scoreScaled = Double.Parse(src.ScoreScaled, NumberFormatInfo.InvariantInfo);
			}

			// Inside the learner preferences, double.MinValue, int.MinValue or an empty language
			// means the value was not supplied, so the current value is kept.
			if (src.LearnerPreference != null) {
				LearnerPreferenceSchema lprefXnt = src.LearnerPreference;
				if (lprefXnt.AudioLevel != double.MinValue) {
					AudioLevel = lprefXnt.AudioLevel;
				}
				if (!String.IsNullOrEmpty(lprefXnt.Language)) {
					LanguagePreference = lprefXnt.Language;
				}
				if (lprefXnt.DeliverySpeed != double.MinValue) {
					deliverySpeed = lprefXnt.DeliverySpeed;
				}
				if (lprefXnt.AudioCaptioning != int.MinValue) {
					AudioCaptioning = lprefXnt.AudioCaptioning;
				}
			}

			//Comments
			if (src.LearnerComments != null) {
				Comments = new ActivityRunTimeComment[] { };
				for (int i = 0; i < src.LearnerComments.Count; i++) {
					// The loop index i is passed as each comment's position, so the order of the
					// source list becomes the stored order.
					AddComment(new ActivityRunTimeComment(src.LearnerComments[i], false, i));
				}
			}

			if (src.LmsComments != null) {
				CommentsFromLMS = new ActivityRunTimeComment[] { };
				for (int i = 0; i < src.LmsComments.Count; i++) {
					AddComment(new ActivityRunTimeComment(src.LmsComments[i], true, i));
				}
			}

			//Objectives
			if (src.RuntimeObjectives != null) {
				Objectives = new ActivityRunTimeObjective[] { };
				for (int i = 0; i < src.RuntimeObjectives.Count; i++) {
					AddObjective(new ActivityRunTimeObjective(src.RuntimeObjectives[i], i));
				}

			}

			//Interactions
			if (src.RuntimeInteractions != null) {
				Interactions = new ActivityRunTimeInteraction[] { };
				for (int i = 0; i < src.RuntimeInteractions.Count; i++) {
					AddInteraction(new ActivityRunTimeInteraction(src.RuntimeInteractions[i], i));
				}
			}
		}//end Update()

		//Public Properties
		public CompletionStatus CompletionStatus {
			get { return completionStatus; }
			set { completionStatus = value; }
		}
		
		public Credit Credit {
			get { return credit; }
			set { credit = value; }
		}

		public Entry Entry {
			get { return entry; }
			set { entry = value; }
		}

		public Exit Exit {
			get { return exit; }
			set { exit = value; }
		}	

		public BinaryString Location {
			get { return location; }
			set { location = value; }
		}

		public Mode Mode {
			get { return mode; }
			set { mode = value; }
		}

		public double ProgressMeasure {
			get { return progressMeasure; }
			set { progressMeasure = value; }
		}

		public double ScoreRaw {
			get { return scoreRaw; }
			set { scoreRaw = value; }
		}
		
		public double ScoreMax {
			get { return scoreMax; }
			set { scoreMax = value; }
		}

		public double ScoreMin {
			get { return scoreMin; }
			set { scoreMin = value; }
		}

		public double ScoreScaled {
			get { return scoreScaled; }
			set { scoreScaled = value; }
		}

		public SuccessStatus SuccessStatus {
			get { return successStatus; }
			set { successStatus = value; }
		}

		public BinaryString SuspendData {
			get { return suspendData; }
			set { suspendData = value; }
		}

		public ScormTimeSpan TotalTime {
			get { return totalTime; }
			set { totalTime = value; }
		}

		public ScormTimeSpan TotalTimeTracked {
			get { return totalTimeTracked; }
			set { totalTimeTracked = value; }
		}

		public double AudioLevel {
			get { 
                // Reading before InitializeAudioLevel or the setter has run throws
                // InvalidOperationException, because the default is the double.MinValue marker.
                if(!IsAudioLevelInitialized())
                    throw new InvalidOperationException("Attempted to access uninitialized RunTime.AudioLevel");
                return audioLevel;
            }
			set { audioLevel = value; }
		}

        /// <summary>
        /// Stores the default for the given standard and returns it. Any earlier value is
        /// overwritten.
        /// </summary>
        public double InitializeAudioLevel(LearningStandard learningStandard){
            AudioLevel = learningStandard.IsScorm12() ? DEFAULT_AUDIO_LEVEL_SCORM_12 : DEFAULT_AUDIO_LEVEL_SCORM_2004;
            return AudioLevel;
        }

        public bool IsAudioLevelInitialized() { return audioLevel != double.MinValue; }

		public string LanguagePreference {
			get { return languagePreference; }
			set { languagePreference = value; }
		}

		public double DeliverySpeed {
			get { return deliverySpeed; }
			set { deliverySpeed = value; }
		}
		public int AudioCaptioning {
			get { return audioCaptioning; }
			set { audioCaptioning = value; }
		}

		public string ScormActivityId {
			get { return scormActivityId; }
			set { scormActivityId = value; }
		}

		//Public static Methods
		public static ActivityRunTimeInteraction[] ParseInteractions(XmlElement elActivityRT) {
			int maxIndex = -1;
			Dictionary<int, ActivityRunTimeInteraction> interactionsByIndex = new Dictionary<int, ActivityRunTimeInteraction>();

			ArrayList interactionNodes = XmlFunctions.GetImmediateChildrenByName(elActivityRT, "ActivityRunTimeInteraction");
			foreach (XmlElement interactionXmlNode in interactionNodes) {
				ActivityRunTimeInteraction interaction = new ActivityRunTimeInteraction(interactionXmlNode);
				int index = Int32.Parse(interactionXmlNode.GetAttribute("Index"));
				interactionsByIndex.Add(index, interaction);
				maxIndex = Math.Max(maxIndex, index);
			}

			int arrayLength = maxIndex + 1;
			ActivityRunTimeInteraction[] interactionArray = new ActivityRunTimeInteraction[arrayLength];
			for (int i = 0; i < arrayLength; i++) {
				if (interactionsByIndex.ContainsKey(i)) {
					interactionArray[i] = interactionsByIndex[i];
				}
			}
			return interactionArray;
		}

	}//end class ActivityRunTime
}//end namespace
