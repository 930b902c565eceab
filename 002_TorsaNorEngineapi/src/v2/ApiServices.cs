namespace TorsaNor.Engine.api.v2
{
    // The API services that the implementation classes provide. The operations themselves are declared by the
    // v2.Modules.*Service interfaces the modules call; nothing calls through these, so they name the services only.

    public interface AboutApiService { }

    public interface AppManagementApiService { }

    public interface ContentConnectorsApiService { }

    public interface CoursesApiService { }

    public interface DispatchApiService { }

    public interface PingApiService { }

    public interface PlayerApiService { }

    public interface RegistrationsApiService { }

    public interface XapiApiService { }
}
