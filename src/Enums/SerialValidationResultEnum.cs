/*
 * Outcomes of a serial check; ResultUndefined is the default value.
 */
namespace Installer.Enums
{
    public enum SerialValidationResultEnum
    {
        ResultUndefined,
        SuccessfullyValidated,
        ConnectionToServerFailed,
        ConnectionToDBFailed
    }
}
