using System;
using System.Text.RegularExpressions;

namespace GalteNo.Utils
{
    public class VersionUtils
    {
        /// <summary>
        /// Take care with labelling - this returns true if A & B are the same or B is newer than A
        /// </summary>
        /// <param name="a_VersionA"></param>
        /// <param name="a_VersionB"></param>
        /// <returns></returns>
        public static bool VersionBMatchesAOrNewer(ref string a_VersionA, ref string a_VersionB)
        {
            bool l_Newer = true;    // Assume all values are equal - a true result means a & b are equal / B is newer than A

            // Repeating single digits lets a part have several digits, such as "10".
            Regex l_VersionCheck = new Regex(@"^([0-9]\.?)+$");
            if (l_VersionCheck.IsMatch(a_VersionA) && l_VersionCheck.IsMatch(a_VersionB))
            {
                string[] l_A = a_VersionA.Split(new[] { '.' });
                string[] l_B = a_VersionB.Split(new[] { '.' });

                // They need to be the same length to allow to compare two different levels;
                if (l_A.Length == l_B.Length)
                {
                    for (int i = 0; i < l_A.Length; i++)
                    {
                        int B = int.Parse(l_B[i]);
                        int A = int.Parse(l_A[i]);
                        if (B > A)
                        {
                            break;
                        }
                        else if (B < A)
                        {
                            l_Newer = false;
                            break;
                        }
                        // If equal, continue to the next level
                    }
                }
                else
                {
                    throw new ArgumentException(string.Format("Version strings are not the same length: A len: {0} != B len: {1}", l_A.Length, l_B.Length));
                }
            }
            else
            {
                throw new ArgumentException("Bad version string format, needs to be like 2.1.0");
            }

            return l_Newer;
        }
    }
}
