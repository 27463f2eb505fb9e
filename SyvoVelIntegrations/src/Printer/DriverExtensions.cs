/*
 * Extension methods on the DrvFR driver. Each one loads a tag number, type and string value into
 * the driver's properties, then invokes one of three FN tag commands.
 */
using DrvFRLib;

namespace SyvoVel.Integrations.Printer;

public static class DriverExtensions
{
    /// <summary>
    /// The values are written into the driver properties before the command runs, overwriting any
    /// tag values left on the driver.
    /// </summary>
    public static void SendTag(this DrvFR driver, int number, int type, string valueStr)
    {
        driver.TagNumber = number;
        driver.TagType = type;
        driver.TagValueStr = valueStr;

        driver.FNSendTag();
    }

    public static void AddTag(this DrvFR driver, int number, int type, string valueStr)
    {
        driver.TagNumber = number;
        driver.TagType = type;
        driver.TagValueStr = valueStr;

        driver.FNAddTag();
    }

    public static void SendTagOperation(this DrvFR driver, int number, int type, string valueStr)
    {
        driver.TagNumber = number;
        driver.TagType = type;
        driver.TagValueStr = valueStr;

        driver.FNSendTagOperation();
    }
}
