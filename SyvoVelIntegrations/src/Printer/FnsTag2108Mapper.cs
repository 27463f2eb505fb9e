/*
 * Maps a free-text unit of measure to a numeric code. ParseUnit first normalises the text, then
 * the text is matched against fixed spellings grouped by kind of quantity, and anything unmatched
 * gets 255. Normalising trims and lower-cases the text. It also strips every non-letter character,
 * except in a few spellings that carry a superscript or digit exponent. As a result, abbreviations
 * with dots, spaces or separators collapse into one word before the lookup.
 */
using System.Text.RegularExpressions;

namespace SyvoVel.Integrations.Printer
{
    public static class FnsTag2108Mapper
    {
        /// <summary>
        /// Matches any run of characters that are not Unicode letters, so replacing it with nothing
        /// keeps only the letters of a unit.
        /// </summary>
        private const string PATTERN_CLEAN_UNIT = @"\P{L}+";

        /// <summary>
        /// Each case compares the already normalised text, so input such as " Кг. " lands on 11.
        /// Null and empty input reach the default and give 255.
        /// </summary>
        public static int Tag2108(string unit)
        {
            switch (ParseUnit(unit))
            {
                //Штучный товар
                case "шт":
                case "ед":
                case "штука":
                case "единица":
                    return 0;
                //Вес
                case "грамм":
                case "г":
                    return 10;
                case "кг":
                case "килограмм":
                    return 11;
                case "тонна":
                case "т":
                    return 12;
                //Длина
                case "см":
                case "сантиметр":
                    return 20;
                case "дм":
                case "дециметр":
                    return 21;
                case "метр":
                case "м":
                    return 22;
                //Площадь
                case "квсм":
                case "см²":
                case "см2":
                    return 30;
                case "квдм":
                case "дм²":
                case "дм2":
                    return 31;
                case "м²":
                case "м2":
                case "квм":
                    return 32;
                //Объем
                case "мл":
                case "миллилитр":
                    return 40;
                case "литр":
                case "л":
                    return 41;
                case "м³":
                case "м3":
                case "кубм":
                    return 42;
                //Энергия
                case "квтч":
                    return 50;
                case "гкал":
                case "гигакалория":
                    return 51;
                //Время
                case "сутки":
                case "день":
                    return 70;
                case "час":
                case "ч":
                    return 71;
                case "мин":
                case "минута":
                    return 72;
                case "секунда":
                case "с":
                    return 73;
                //Килобайт
                case "кбайт":
                case "килобайт":
                    return 80;
                //Мегабайт
                case "мбайт":
                case "мегабайт":
                    return 81;
                //Гигабайт
                case "гбайт":
                case "гигабайт":
                    return 82;
                //Терабайт
                case "тбайт":
                case "терабайт":
                    return 83;
                default:
                    return 255;
            }
        }

        /// <summary>
        /// Returns the text trimmed and lowered, with non-letters removed except for the listed
        /// exponent spellings.
        /// </summary>
        private static string ParseUnit(string unit)
        {
            if (unit == null)
            {
                unit = "";
            }
            else
            {
                unit = unit.Trim().ToLower();
            }

            // These spellings are returned unchanged because stripping would drop their exponent:
            // "м²" would become "м" and map to 22 instead of 32.
            switch (unit)
            {
                //Площади
                case "см²":
                case "см2":
                case "дм²":
                case "дм2":
                case "м²":
                case "м2":

                //Объем
                case "м³":
                case "м3":
                //Штучный товар
                case "":
                    return unit;
                default:
                    return Regex.Replace(unit, PATTERN_CLEAN_UNIT, "");
            }
        }
    }
}
