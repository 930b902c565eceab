using System;

namespace TorsaNor.ScormContentPlayer.Logic 
{
	/// <summary>
	/// A web-publisher-friendly représentation of <code>TorsaNor.ScormEngine.ActivityRunTimeInteraction</code>.
	/// </summary>
	public class InteractionInfo 
	{
		private ActivityRunTimeInteraction interaction;

		/// <summary>Creates a new <code>InteractionInfo</code> instance.</summary>
		/// <param name="interaction">Instance of <code>TorsaNor.ScormEngine.ActivityRunTimeInteraction</code> to use as data source.</param>
		public InteractionInfo(ActivityRunTimeInteraction interaction) 
		{
			this.interaction = interaction;
		}

		/// <summary>
		/// Unique identifier for the interaction.
		/// </summary>
		public string Identifier 
		{
			get { return interaction.Id; }
		}

		/// <summary>
		/// Timestamp -- in format specified by iso8601 -- from when the interaction was recieved.
		/// </summary>
		public string Timestamp 
		{
			get 
			{
                // A missing timestamp is shown as "--" so displays never get null.
                if (interaction.Timestamp == null)
                {
                    return "--";
                }
                else
                {
				    return interaction.Timestamp;
                }
			}
		}

		/// <summary>
		/// String representation of the corresponding <code>TorsaNor.ScormEngine.RunTime.InteractionType</code>.
		/// </summary>
		public string Type 
		{
			get { return interaction.Type.ToString(); }
		}

		/// <summary>
		/// String representation of the corresponding <code>TorsaNor.ScormEngine.RunTime.InteractionResult</code>.
		/// </summary>
		public string Result 
		{
			get { return interaction.Result.ToString(); }
		}

		/// <summary>
		/// Learner's response to the question posed in this interaction.
		/// </summary>
		public string LearnerResponse 
		{
			get { return (string)interaction.LearnerResponse; }
		}

		/// <summary>
		/// Description of the interaction.
		/// </summary>
		public string Description 
		{
			get { return (string)interaction.Description; }
		}

		/// <summary>
		/// Description of the correct response(s) for this interaction.
		/// </summary>
		public string CorrectResponse 
		{
			get 
			{
				string correct = "";
				// Responses are joined with ", " and no trailing separator, so {A, B} gives "A, B"
				// and no responses give an empty string.
				for(int i=0;i<interaction.CorrectResponses.Length;i++) 
				{
					correct += interaction.CorrectResponses[i];
					if (i<(interaction.CorrectResponses.Length-1))
						correct += ", ";
				}
				return correct;
			}
		}
	}
}
