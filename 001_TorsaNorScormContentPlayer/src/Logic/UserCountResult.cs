namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// The four counts UserCounter takes for one tenant. xAPI agents that came in through a launched
    /// registration are already among the launched users, so only the others are added to the total.
    /// </summary>
    public class UserCountResult
    {
        public int LaunchedUsers { get; set; }
        public int DispatchUsers { get; set; }
        public int XapiAgents { get; set; }
        public int LaunchedXapiAgents { get; set; }

        public int AllUsers
        {
            get { return LaunchedUsers + XapiAgents - LaunchedXapiAgents; }
        }

        public int NonDispatchUsers
        {
            get { return AllUsers - DispatchUsers; }
        }
    }
}
