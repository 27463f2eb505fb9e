/*
 * Converts between two-character tax system codes and bit values. GetTaxType maps one code to its
 * bit, and ParseToTaxationTypes splits a bit mask back into codes.
 */
using System.Collections.Generic;

namespace SyvoVel.Integrations.Printer;

public static class TaxTypeMapper
{
    /// <summary>
    /// Any code not listed, including null, maps to 0.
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
    /// Tests bits from highest to lowest by division, then keeps the remainder. For 38, it adds 03
    /// and leaves 6, adds 05 and leaves 2, then adds 04 and leaves 0. A mask of 0 gives an empty
    /// set.
    /// </summary>
    public static IEnumerable<string> ParseToTaxationTypes(uint taxationBits)
    {
        var taxationTypes = new HashSet<string>();
        if (taxationBits / 32 > 0)
        {
            taxationTypes.Add("03");
            taxationBits %= 32;
        }
        if (taxationBits / 16 > 0)
        {
            taxationTypes.Add("01");
            taxationBits %= 16;
        }
        if (taxationBits / 4 > 0)
        {
            taxationTypes.Add("05");
            taxationBits %= 4;
        }
        if (taxationBits / 2 > 0)
        {
            taxationTypes.Add("04");
            taxationBits %= 2;
        }
        if (taxationBits / 1 > 0)
        {
            taxationTypes.Add("02");
        }
        return taxationTypes;
    }
}
