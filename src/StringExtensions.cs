/*
 * String extension that Base64-encodes the UTF-8 bytes of the text, so "hi" becomes "aGk=".
 */
using System;
using System.Text;

public static class StringExtensions
{
    public static string Base64Encode(this string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }
}
