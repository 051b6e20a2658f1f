/*
 * Parses JSON text into a tree of JSONNode values by recursive descent, with one cursor, _pos,
 * that every helper reads and moves forward. Read calls ReadValue once, and after that value it
 * allows only whitespace. ReadValue looks at the first non-space character to choose a reader.
 * ReadObject and ReadArray call ReadValue back for each member, so nesting follows the call stack.
 * Each reader starts on its first character and leaves _pos just past its value; a syntax error
 * throws a FormatException that gives the cursor position.
 */
using System.Globalization;
using System.Text;

namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// Reads JSON text (RFC 8259) into nodes.
    /// </summary>
    internal sealed class JSONReader
    {
        private readonly string _text;
        private int _pos;

        private JSONReader(string text)
        {
            _text = text;
        }

        /// <summary>
        /// Null, empty or whitespace-only text returns null instead of throwing. Otherwise the
        /// whole text must be one value: for "1 2" the 1 is read, _pos stops at '2', and the
        /// leftover-text error is thrown.
        /// </summary>
        internal static JSONNode Read(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var reader = new JSONReader(text);
            JSONNode node = reader.ReadValue();
            reader.SkipWhiteSpace();
            if (reader._pos < text.Length)
                throw reader.Error("unexpected text after the value");
            return node;
        }

        /// <summary>
        /// Returns the exception instead of throwing it, so each caller writes throw Error(...);
        /// the message uses _pos at that moment.
        /// </summary>
        private System.FormatException Error(string message)
        {
            return new System.FormatException("JSON: " + message + " at position " + _pos + ".");
        }

        private void SkipWhiteSpace()
        {
            while (_pos < _text.Length && (_text[_pos] == ' ' || _text[_pos] == '\t' || _text[_pos] == '\n' || _text[_pos] == '\r'))
                _pos++;
        }

        /// <summary>
        /// Text that ends inside a string, object, array or escape reaches this check and fails
        /// with "unexpected end" instead of an index error.
        /// </summary>
        private char Peek()
        {
            if (_pos >= _text.Length)
                throw Error("unexpected end");
            return _text[_pos];
        }

        private void Expect(char c)
        {
            if (Peek() != c)
                throw Error("'" + c + "' expected");
            _pos++;
        }

        /// <summary>
        /// Whitespace before a value is skipped here, so callers don't skip it themselves. A number
        /// must start with '-' or a digit, so "+1" or ".5" fails as an unexpected character.
        /// </summary>
        private JSONNode ReadValue()
        {
            SkipWhiteSpace();
            char c = Peek();
            switch (c)
            {
                case '{': return ReadObject();
                case '[': return ReadArray();
                case '"': return new JSONString(ReadString());
                case 't': ReadWord("true"); return new JSONBool(true);
                case 'f': ReadWord("false"); return new JSONBool(false);
                case 'n': ReadWord("null"); return JSONNull.Instance;
                default:
                    if (c == '-' || (c >= '0' && c <= '9'))
                        return ReadNumber();
                    throw Error("unexpected character '" + c + "'");
            }
        }

        /// <summary>
        /// The empty case is handled before the loop because a '}' there is not a key. After a
        /// comma the loop requires a quoted key, so {"a":1,} fails with "key expected".
        /// </summary>
        private JSONObject ReadObject()
        {
            var obj = new JSONObject();
            Expect('{');
            SkipWhiteSpace();
            if (Peek() == '}')
            {
                _pos++;
                return obj;
            }
            while (true)
            {
                SkipWhiteSpace();
                if (Peek() != '"')
                    throw Error("key expected");
                string key = ReadString();
                SkipWhiteSpace();
                Expect(':');
                obj.Add(key, ReadValue());
                SkipWhiteSpace();
                if (Peek() == ',')
                {
                    _pos++;
                    continue;
                }
                Expect('}');
                return obj;
            }
        }

        private JSONArray ReadArray()
        {
            var array = new JSONArray();
            Expect('[');
            SkipWhiteSpace();
            if (Peek() == ']')
            {
                _pos++;
                return array;
            }
            while (true)
            {
                array.Add(ReadValue());
                SkipWhiteSpace();
                // A trailing comma here goes on to ReadValue, which fails on ']' as an unexpected
                // character.
                if (Peek() == ',')
                {
                    _pos++;
                    continue;
                }
                Expect(']');
                return array;
            }
        }

        private string ReadString()
        {
            Expect('"');
            var builder = new StringBuilder();
            while (true)
            {
                char c = Peek();
                _pos++;
                if (c == '"')
                    return builder.ToString();
                // Raw characters below U+0020 are rejected; inside a string they must be escaped.
                if (c < ' ')
                    throw Error("control character in a string");
                if (c != '\\')
                {
                    builder.Append(c);
                    continue;
                }
                char e = Peek();
                _pos++;
                switch (e)
                {
                    case '"': builder.Append('"'); break;
                    case '\\': builder.Append('\\'); break;
                    case '/': builder.Append('/'); break;
                    case 'b': builder.Append('\b'); break;
                    case 'f': builder.Append('\f'); break;
                    case 'n': builder.Append('\n'); break;
                    case 'r': builder.Append('\r'); break;
                    case 't': builder.Append('\t'); break;
                    case 'u':
                        int code;
                        if (_pos + 4 > _text.Length
                            || !int.TryParse(_text.Substring(_pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                            throw Error("bad \\u escape");
                        builder.Append((char)code);
                        _pos += 4;
                        break;
                    default:
                        throw Error("bad escape '\\" + e + "'");
                }
            }
        }

        /// <summary>
        /// Compares the literal ordinally starting at _pos; if the text ends early, the shorter
        /// slice differs and the error is thrown. Only the word is consumed, so in "trueX" the 'X'
        /// is left for the caller to reject.
        /// </summary>
        private void ReadWord(string word)
        {
            if (string.CompareOrdinal(_text, _pos, word, 0, word.Length) != 0)
                throw Error("'" + word + "' expected");
            _pos += word.Length;
        }

        /// <summary>
        /// Scans the longest slice shaped like a number (sign, digits, fraction, exponent), then
        /// lets double.TryParse with the invariant culture judge it, so '.' is the decimal point in
        /// every locale. "-12.5e3" gives -12500; a lone "-" fails as a bad number.
        /// </summary>
        private JSONNumber ReadNumber()
        {
            int start = _pos;
            if (_text[_pos] == '-')
                _pos++;
            SkipDigits();
            if (_pos < _text.Length && _text[_pos] == '.')
            {
                _pos++;
                SkipDigits();
            }
            if (_pos < _text.Length && (_text[_pos] == 'e' || _text[_pos] == 'E'))
            {
                _pos++;
                if (_pos < _text.Length && (_text[_pos] == '+' || _text[_pos] == '-'))
                    _pos++;
                SkipDigits();
            }
            double n;
            if (!double.TryParse(_text.Substring(start, _pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out n))
                throw Error("bad number");
            return new JSONNumber(n);
        }

        private void SkipDigits()
        {
            while (_pos < _text.Length && _text[_pos] >= '0' && _text[_pos] <= '9')
                _pos++;
        }
    }
}
