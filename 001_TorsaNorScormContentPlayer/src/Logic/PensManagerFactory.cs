/*
 * Creates IPensManager objects, each backed by PensManagerImplementation, and passes step
 * processing through to that class.
 */
using System.Web;

namespace TorsaNor.ScormContentPlayer.Logic {
	public class PensManagerFactory {
        public static IPensManager Create(PensCommand req, HttpRequest context, string updateBy) {
            return new PensManagerImplementation(req, context, updateBy);
        }

        public static bool ProcessStep(PensInternalStep step, string lockId) {
            return PensManagerImplementation.ProcessStep(step, lockId);
        }

        public static IPensManager[] LoadPensCommands(PensInternalStep step, string user_id, string updateBy) {
            // Wraps every command stored for the user and step in its own manager with no HTTP
            // request. When there are no commands, the result is an empty array.
            PensCommand[] commands = SystemDataAccess.PensCommands.Load(user_id, step);
            IPensManager[] managers = new IPensManager[commands.Length];
            for(int i = 0; i < commands.Length; i++) {
                managers[i] = new PensManagerImplementation(commands[i], null, updateBy);
            }

            return managers;
        }

	}
}
