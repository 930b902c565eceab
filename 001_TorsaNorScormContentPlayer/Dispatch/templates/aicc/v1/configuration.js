// The dispatch's addresses on the engine that serves it, written in when the package is exported.
var DispatchConfiguration = {
    dispatchRoot: "{DISPATCH_ROOT}",
    dispatchVersion: "{DISPATCH_VERSION}",
    contentUrl: "{CONTENT_URL}",
    preLaunchConfigurationUrl: "{PRE_LAUNCH_CONFIG_URL}",
    dispatchType: "aicc"
};
