/*
 * Builds the v1 ping reply from the v2 ping service. The v2 ping gets null for the special system
 * tenant and the configuration for every other tenant, and its API message, current time and
 * database message are joined into one newline-separated message.
 */
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;
using Logic = TorsaNor.Engine.api.v2;

namespace TorsaNor.Engine.api.implementation
{
    internal class PingImplementation : IPing
    {
        public MessageSchema getPing(ExternalConfiguration configuration) {
            
            TorsaNor.Engine.api.v2.Models.PingSchema pingResult;

            // The special system tenant is pinged with null instead of its own configuration.
            if (configuration.IsSpecialSystemTenant)
            {
                pingResult = v2Implementation.Ping(null);
            } else
            {
                pingResult = v2Implementation.Ping(configuration);
            }


            var toRetVal = new MessageSchema();
            // Assemble the message
            var timeMessage = "Current System Time: " + pingResult.CurrentTime + ".";
            // Example: API message "OK", time T and database message "DB up" give "OK\nCurrent
            // System Time: T.\nDB up".
            toRetVal.Message = string.Format("{0}\n{1}\n{2}", pingResult.ApiMessage, timeMessage, pingResult.DatabaseMessage);
           
            // return
            return toRetVal;
        }

        PingServiceImplementation v2Implementation = new PingServiceImplementation();
    }
}
