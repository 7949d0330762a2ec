namespace HelpersScript
{
    public class IntToRoman
    {
        static readonly int[] Values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        static readonly string[] Numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

        /// <summary>
        /// Writes a number in Roman numerals, e.g. 14 gives "XIV". Numbers below 1 have no Roman
        /// form and are written in digits.
        /// </summary>
        public static string Convert(int number)
        {
            if (number < 1)
            {
                return number.ToString();
            }
            string roman = string.Empty;
            for (int i = 0; i < Values.Length; i++)
            {
                while (number >= Values[i])
                {
                    roman += Numerals[i];
                    number -= Values[i];
                }
            }
            return roman;
        }
    }
}
