/*
 * Scores a password from 0.0 to 1.0 by adding fixed weights for length, mixed case, digits
 * alongside letters, and any non-alphanumeric byte.
 */
using System.Text;

namespace FlashGrow20.LoginAndSessions
{
    class PasswordsStrength
    {
        public static double computeStrength(string password)
        {
            double sc = 0.0;

            bool lengthG6 = false, lengthG4 = false;
            bool mixupletters = false, mixupColDigit = false, 
                pSCh = false, pDigits = false;
            bool pUp = false, pLow = false;


            if (password.Length > 6)
                lengthG6 = true;

            if (password.Length > 4)
                lengthG4 = true;

            // Encoding.ASCII turns each non-ASCII character into '?', so such characters count as
            // special.
            byte[] chars = Encoding.ASCII.GetBytes(password);

            foreach (byte c in chars)
            {
                if (c >= 48 && c <= 57)
                    pDigits = true;

                if (c >= 97 && c <= 122)
                    pLow = true;

                if (c >= 65 && c <= 90)
                    pUp = true;

                // Anything outside 0-9, a-z and A-Z, including spaces, sets the special flag.
                if (!((c >= 48 && c <= 57) || (c >= 97 && c <= 122) || (c >= 65 && c <= 90)))
                {
                    pSCh = true;

                }

            }

            if (pUp && pLow)
                mixupletters = true;

            if (pDigits && (pUp || pLow))
                mixupColDigit = true;

            // Length bonuses stack: "abc12" (length 5) gets 0.2, plus 0.2 for digits with letters,
            // giving 0.4.
            if (lengthG6)
                sc += 0.3;

            if (lengthG4)
                sc += 0.2;

            if (mixupletters)
                sc += 0.1;

            if (mixupColDigit)
                sc += 0.2;

            if (pSCh)
                sc += 0.2;

            return sc;
        }


    }
}
