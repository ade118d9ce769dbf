/*
 * Copies a SecureString's contents into an ordinary managed string through an unmanaged BSTR,
 * which is zeroed and freed before returning.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace GalteNo.Utils
{
    public class PasswordUtils
    {
        public static String GetSecureStringVal(SecureString a_SecureString)
        {
            IntPtr l_StrPtr = Marshal.SecureStringToBSTR(a_SecureString);

            String l_String = string.Empty;

            // A zero pointer leaves the result as an empty string.
            if (l_StrPtr != IntPtr.Zero)
            {
                l_String = Marshal.PtrToStringBSTR(l_StrPtr);
            }

            Marshal.ZeroFreeBSTR(l_StrPtr);

            return l_String;
        }
    }
}
