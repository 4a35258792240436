/*
 * A UTF-16 encoding that writes no byte order mark, because GetPreamble returns an empty array.
 * Instance is a shared, ready-made object.
 */
using System.Text;

namespace ReviLink2k25n
{
    public class UnicodeEncodingWithoutPreamble : UnicodeEncoding
    {
        private static byte[] _preamble = new byte[] { };
        public static UnicodeEncodingWithoutPreamble Instance = new UnicodeEncodingWithoutPreamble();

        public override byte[] GetPreamble()
        {
            return _preamble;
        }
    }
}
