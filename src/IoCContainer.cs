using Unity;

namespace Installer.Helpers
{
    /// <summary>
    /// The process's one container. The setup program registers its data models here before it
    /// first touches ApplicationHelper.
    /// </summary>
    public static class IoCContainer
    {
        public static IUnityContainer Instance { get; } = new UnityContainer();
    }
}
