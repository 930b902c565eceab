/*
 * Configuration scope for the System level with no scope id; its Source reports "System" instead
 * of "Base".
 */
namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    public class SystemConfigurationScope : ConfigurationScope {

        public SystemConfigurationScope() : base(ConfigurationLevel.System, null) {
        }

        override public string Source
        {
            get
            {
                return "System";
            }
        }
    }
}
