/*
 * On/off flag for characters and timbres: Disable is 0, Enable is 1.
 */
namespace QuaviNia.XTime.Enums;

public enum EnableDisable
{
    Disable = 0,
    Enable = 1
}
