using System.Collections.Generic;

namespace SyvoVel.Integrations.Printer;

public static class TaxTypeMapper
{
    /// <summary>
    /// Turns a tax code string into its bit value; an unknown string gives 0. For example, "04"
    /// gives 2.
    /// </summary>
    public static int GetTaxType(string taxType) => taxType switch
    {
        "01" => 16,
        "02" => 1,
        "03" => 32,
        "04" => 2,
        "05" => 4,
        _ => 0
    };
    /// <summary>
    /// Breaks a bitmask into code strings. For example, 38 = 32+4+2 gives "03", "05" and "04". Bit
    /// 8 is never checked.
    /// </summary>
    public static IEnumerable<string> ParseToTaxationTypes(uint bytePool)
    {
        var taxationTypes = new HashSet<string>();
        if (bytePool / 32 > 0)
        {
            taxationTypes.Add("03");
            // Removes the bit just handled, so the next, smaller test sees only lower bits.
            bytePool %= 32;
        }
        if (bytePool / 16 > 0)
        {
            taxationTypes.Add("01");
            bytePool %= 16;
        }
        if (bytePool / 4 > 0)
        {
            taxationTypes.Add("05");
            bytePool %= 4;
        }
        if (bytePool / 2 > 0)
        {
            taxationTypes.Add("04");
            bytePool %= 2;
        }
        if (bytePool / 1 > 0)
        {
            taxationTypes.Add("02");
        }
        return taxationTypes;
    }
}
