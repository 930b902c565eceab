using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.OAuth 
{
	
	public class OAuthUtils
	{
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(OAuthUtils));

		/// <summary>
		/// This is a public static field, not a constant, so any code can reassign it, and that
		/// would change both the names created and the names recognised.
		/// </summary>
		public static string OAUTH_CONSUMER_ACCOUNT_NAME_PREFIX = "OAUTH_CONSUMER:";

		public static Actor CreateActor(string consumerKey, ExternalConfiguration externalConfig)
		{
			Actor result = new Actor();

			AgentAccount account = CreateAccount(consumerKey, externalConfig);
			result.Account = account;
				
			return result;
		}

		/// <summary>
		/// An account built here is what GetConsumerKey later accepts: same system homepage and
		/// name starting with the prefix. Example: key "abc" gives the name "OAUTH_CONSUMER:abc".
		/// </summary>
		public static AgentAccount CreateAccount(string consumerKey, ExternalConfiguration externalConfig)
		{
			// Return an actor where the homepage is the server and the name is the prefix plus the consumer key
			return new AgentAccount()
				{
					HomePage = Integration.Implementation.GetSystemHomepageUrl(externalConfig),
					Name = OAUTH_CONSUMER_ACCOUNT_NAME_PREFIX + consumerKey
				};
		}

		public static string GetConsumerKey(Actor authority, ExternalConfiguration externalConfig)
		{
			// Bail if the authority is null!
			if (authority == null)
			{
				return null;
			}
			// For an authority group, only the application member (the first member) identifies
			// the consumer; the user member is ignored.
			if (authority is AuthorityGroup)
			{
				authority = ((AuthorityGroup)authority).GetApplication();
			}

			// Bail if the authority is null (or irregularly created such that the account is null!)!

			if (authority.Account == null)
			{
				return null;
			}

			// Validate the authority provided is a valid OAuth consumer
			string serverHomepage = Integration.Implementation.GetSystemHomepageUrl(externalConfig);
			AgentAccount account = authority.Account;

			// The homepage must exactly equal the system homepage for this configuration,
			// otherwise the account is not treated as an OAuth consumer.
			if (!serverHomepage.Equals(account.HomePage))
			{
				return null;
			}

			string name = account.Name;
			Logger.DebugFormat("Authority account name: {0}", name);

			// The prefix match is case-sensitive (default string comparison); a null account name
			// would throw here.
			if (name.StartsWith(OAUTH_CONSUMER_ACCOUNT_NAME_PREFIX))
			{
				// Example: "OAUTH_CONSUMER:abc" yields "abc"; a name equal to the prefix alone
				// yields an empty string, not null.
				return name.Substring(OAUTH_CONSUMER_ACCOUNT_NAME_PREFIX.Length);
			}
			return null;
		}
	}
}
