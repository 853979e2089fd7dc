/*
 * Checks a matched string with the Luhn checksum: Validate passes the match text to
 * MyValidateLuhn, which strips every non-digit and reports whether the checksum holds.
 */
using System;
using System.Text.RegularExpressions;
using NLog;

namespace DLPScanner.Patterns.Validation
{
    public class LuhnsValidator : IPatternMatchValidator
    {
        // logger
        static private Logger logger = LogManager.GetCurrentClassLogger();
        public static bool MyValidateLuhn(string cardnumber)
        {
            try
            {
                // First, replace all non-numbers in the string 
                string input = Regex.Replace(cardnumber, "[^0-9]", "");


                // Initialize checksum indicators. 
                int sum = 0;
                bool alternate = false;


                // Start at the last char in the input, and work backwards. 
                for (int i = input.Length - 1; i >= 0; i--)
                {
                    char currentChar = input[i];
                    // Worked example: for "79927398713" every second digit from the right is
                    // doubled, 16 reduces to 7 and 18 to 9, and the digits sum to 70, so the
                    // string passes.
                    int digit = int.Parse(currentChar.ToString());

                    if (alternate)
                    {
                        digit *= 2;
                        if (digit > 9)
                        {
                            digit -= 9;
                        }
                    }
                    sum += digit;
                    alternate = !alternate;

                }
                // A string with no digits leaves sum at 0 and so passes; a null input makes
                // Regex.Replace throw, which the catch below logs before the method returns false.
                return sum % 10 == 0;
            }
            catch (Exception ex)
            {
                logger.Error("Error processing Luhn Validation: {0}", ex);
            }
            return false;
        }

        public bool Validate(PatternMatch match)
        {
            return MyValidateLuhn(match.Match);
        }
    }
}
