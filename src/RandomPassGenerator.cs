/*
 * Builds a string of the requested length from lowercase letters and digits, drawn from a
 * cryptographic random source; zero or a negative length gives an empty string.
 */
using System.Security.Cryptography;
using System.Text;

public static class RandomPassGenerator
{
    private const string Glyphs = "abcdefghijklmnopqrstuvwxyz0123456789";

    public static string GetPassword(int chars)
    {

        var sb = new StringBuilder();

        using (var rng = RandomNumberGenerator.Create())
        {
            var buffer = new byte[1];
            for (var i = 0; i < chars; i++)
            {
                // There are 36 glyphs and 252 is 7 × 36, so bytes 252 to 255 are redrawn to keep
                // every glyph equally likely. For example, byte 40 maps to 40 % 36 = 4, which is
                // 'e'.
                do rng.GetBytes(buffer); while (buffer[0] >= 252);
                sb.Append(Glyphs[buffer[0] % Glyphs.Length]);
            }
        }

        return sb.ToString();

    }
}
