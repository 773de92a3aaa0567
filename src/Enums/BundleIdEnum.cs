namespace Installer.Enums
{
    /// <summary>
    /// Which product bundle the installer ships; analytics sends it as its number.
    /// </summary>
    public enum BundleIdEnum
    {
        None,
        Default
    }
}
