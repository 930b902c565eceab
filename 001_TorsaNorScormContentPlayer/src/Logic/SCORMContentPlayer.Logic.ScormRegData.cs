/*
 * Holds one registration together with the arrays of records that belong to it: global objectives,
 * shared data, storage buckets, AICC sessions, activities, activity objectives, and the activity
 * run-time data, comments, objectives and interactions. Every member is a plain property over a
 * private field, with no validation and no copying. A caller therefore gets the same array
 * reference that was set, and changes made to its elements are visible to every holder. Each field
 * stays null until it is assigned.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
	public class ScormRegData
	{
		private Registration scormRegistration;
		private GlobalObjective[] scormRegistrationGlobalObj;
		private SharedData[] scormRegistrationSharedData;		
		private SSPBucket[] scormRegistrationSSPBucket;
		/// <summary>
		/// AICC session rows are kept beside the SCORM data in the same container.
		/// </summary>
		private AiccSession[] scormAiccSession;
		private Activity[] scormActivity;		
		private ActivityObjective[] scormActivityObjective;
		/// <summary>
		/// The run-time data and its comment, objective and interaction arrays each have their own
		/// property. No code here checks that they line up with the Activity array.
		/// </summary>
		private ActivityRunTime[] scormActivityRT;
		private ActivityRunTimeComment[] scormActivityRTComment;
		private ActivityRunTimeObjective[] scormActivityRTObjective;
		private ActivityRunTimeInteraction[] scormActivityRTInteraction;		

		public Registration ScormRegistration
		{
			get { return scormRegistration; }
			set { scormRegistration = value; }
		}

		public GlobalObjective[] ScormRegistrationGlobalObj
		{
			get { return scormRegistrationGlobalObj; }
			set { scormRegistrationGlobalObj = value; }
		}

        public SSPBucket[] ScormRegistrationSSPBucket {
            get { return scormRegistrationSSPBucket; }
            set { scormRegistrationSSPBucket = value; }
        }
        
        public Activity[] ScormActivity
		{
			get { return scormActivity; }
			set { scormActivity = value; }
		}

		public ActivityObjective[] ScormActivityObjective
		{
			get { return scormActivityObjective; }
			set { scormActivityObjective = value; }
		}
		public SharedData[] ScormRegistrationSharedData
		{
			get { return scormRegistrationSharedData; }
			set { scormRegistrationSharedData = value; }
		}
		public ActivityRunTime[] ScormActivityRT
		{
			get { return scormActivityRT; }
			set { scormActivityRT = value; }
		}

		public ActivityRunTimeComment[] ScormActivityRTComment
		{
			get { return scormActivityRTComment; }
			set { scormActivityRTComment = value; }
		}
		public ActivityRunTimeObjective[] ScormActivityRTObjective
		{
			get { return scormActivityRTObjective; }
			set { scormActivityRTObjective = value; }
		}
		
		public ActivityRunTimeInteraction[] ScormActivityRTInteraction
		{
			get { return scormActivityRTInteraction; }
			set { scormActivityRTInteraction = value; }
		}

		public AiccSession[] ScormAiccSession
		{
			get { return scormAiccSession; }
			set { scormAiccSession = value; }
		}
	}
}
