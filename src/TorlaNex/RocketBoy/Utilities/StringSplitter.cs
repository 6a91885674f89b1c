/*
 * Splits a string into pieces written into one reusable string array and returns how many leading
 * slots of that array hold this call's pieces. Overloads cover a single char, a multi-character
 * string or any char from a set, each with or without dropping empty pieces. Split writes into the
 * array as sized and throws IndexOutOfRangeException once the pieces outnumber its slots, while
 * SafeSplit doubles the array with Array.Resize whenever the next piece would not fit. Slots past
 * the returned count keep whatever an earlier call left there, so callers read only up to the
 * count.
 */
using System;

namespace TorlaNex.RocketBoy.Utilities
{
    public class StringSplitter
    {
        /// <summary>
        /// Shared by every call and exposed directly and through Results; SafeSplit may replace it
        /// with a larger array, so a reference taken earlier can point to the old array, which
        /// receives no further pieces.
        /// </summary>
        public string[] buffer;

        /// <summary>
        /// SafeSplit grows by doubling, which needs bufferSize of at least 1; Split needs as many
        /// slots as the pieces it produces, which for the overloads without options is the
        /// separator count plus one.
        /// </summary>
        public StringSplitter(int bufferSize)
        {
            buffer = new string[bufferSize];
        }

        /// <summary>
        /// Returns the array itself, not a copy, so the next Split or SafeSplit overwrites what a
        /// caller is holding.
        /// </summary>
        public string[] Results { get { return buffer; } }

        /// <summary>
        /// Each separator closes the piece started at readHead, and the text after the last
        /// separator is always stored, so the count is separators + 1: "a,,b," gives "a", "", "b",
        /// "" and returns 4, and an empty value returns 1 with one empty piece.
        /// </summary>
        public int Split(string value, char separator)
        {
            int bufferCounter = 0, readHead = 0;

            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == separator)
                {
                    buffer[bufferCounter] = value.Substring(readHead, i - readHead);
                    bufferCounter++;
                    readHead = i + 1;
                }
            }

            buffer[bufferCounter] = value.Substring(readHead, value.Length - readHead);
            bufferCounter++;

            return bufferCounter;
        }
        /// <summary>
        /// Same pieces and count as Split(string, char); the size check before each store grows the
        /// array first, so a buffer of 2 splitting "a,b,c" becomes 4 before "c" is stored.
        /// Returning bufferCounter + 1 counts the final piece without incrementing.
        /// </summary>
        public int SafeSplit(string value, char separator)
        {
            int bufferCounter = 0, readHead = 0;

            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == separator)
                {
                    if (buffer.Length == bufferCounter)
                        Array.Resize(ref buffer, buffer.Length * 2);

                    buffer[bufferCounter] = value.Substring(readHead, i - readHead);
                    bufferCounter++;
                    readHead = i + 1;
                }
            }

            if (buffer.Length == bufferCounter)
                Array.Resize(ref buffer, buffer.Length * 2);

            buffer[bufferCounter] = value.Substring(readHead, value.Length - readHead);
            return bufferCounter + 1;
        }

        /// <summary>
        /// Tests for the separator at each position and, after a match, jumps past it so matches
        /// never overlap: "aaa" split on "aa" matches at 0 only and gives "" and "a". The substring
        /// length expression reduces to i - readHead. When value is shorter than separator the loop
        /// does not run and the whole value is the single piece.
        /// </summary>
        public int Split(string value, string separator)
        {
            int bufferCounter = 0, readHead = 0;

            for (int i = 0, separatorRead = value.Length - separator.Length; i <= separatorRead; i++)
            {
                bool isSeparator = true;

                // j + i < value.Length always holds here, because i never exceeds value.Length -
                // separator.Length.
                for (int j = 0; j < separator.Length && j + i < value.Length; j++)
                {
                    if (value[i + j] != separator[j])
                    {
                        isSeparator = false;
                        break;
                    }
                }

                if (isSeparator)
                {
                    buffer[bufferCounter] = value.Substring(readHead, ((i + separator.Length) - readHead) - separator.Length);
                    bufferCounter++;
                    readHead = i + separator.Length;
                    // Adds separator.Length - 1 because the loop's own i++ supplies the last step,
                    // so scanning resumes exactly at readHead.
                    i += (separator.Length - 1);
                }
            }

            buffer[bufferCounter] = value.Substring(readHead, value.Length - readHead);
            return bufferCounter + 1;
        }
        /// <summary>
        /// Same matching as Split(string, string), with the doubling check before each stored piece
        /// and before the final one.
        /// </summary>
        public int SafeSplit(string value, string separator)
        {
            int bufferCounter = 0, readHead = 0;

            for (int i = 0, separatorRead = value.Length - separator.Length; i <= separatorRead; i++)
            {
                bool isSeparator = true;

                for (int j = 0; j < separator.Length && j + i < value.Length; j++)
                {
                    if (value[i + j] != separator[j])
                    {
                        isSeparator = false;
                        break;
                    }
                }

                if (isSeparator)
                {
                    if (buffer.Length == bufferCounter)
                        Array.Resize(ref buffer, buffer.Length * 2);

                    buffer[bufferCounter] = value.Substring(readHead, ((i + separator.Length) - readHead) - separator.Length);
                    bufferCounter++;
                    readHead = i + separator.Length;
                    i += (separator.Length - 1);
                }
            }

            if (buffer.Length == bufferCounter)
                Array.Resize(ref buffer, buffer.Length * 2);

            buffer[bufferCounter] = value.Substring(readHead, value.Length - readHead);
            return bufferCounter + 1;
        }

        /// <summary>
        /// A position splits when its char equals any entry of separators, so "a;b,c" with ';' and
        /// ',' gives three pieces, and an empty separators array leaves the whole value as one
        /// piece. Each char of value is compared against every separator.
        /// </summary>
        public int Split(string value, char[] separators)
        {
            int bufferCounter = 0, readHead = 0;

            for (int i = 0; i < value.Length; i++)
            {
                bool isSeparator = false;

                for (int s = 0; s < separators.Length; s++)
                {
                    if (value[i] == separators[s])
                    {
                        isSeparator = true;
                        break;
                    }
                }

                if (isSeparator)
                {
                    buffer[bufferCounter] = value.Substring(readHead, i - readHead);
                    bufferCounter++;
                    readHead = i + 1;
                }
            }

            buffer[bufferCounter] = value.Substring(readHead, value.Length - readHead);
            bufferCounter++;

            return bufferCounter;
        }
        /// <summary>
        /// Grows the buffer the same way as the other SafeSplit overloads; pieces and count match
        /// Split(string, char[]).
        /// </summary>
        public int SafeSplit(string value, char[] separators)
        {
            int bufferCounter = 0, readHead = 0;

            for (int i = 0; i < value.Length; i++)
            {
                bool isSeparator = false;

                for (int s = 0; s < separators.Length; s++)
                {
                    if (value[i] == separators[s])
                    {
                        isSeparator = true;
                        break;
                    }
                }

                if (isSeparator)
                {
                    if (buffer.Length == bufferCounter)
                        Array.Resize(ref buffer, buffer.Length * 2);

                    buffer[bufferCounter] = value.Substring(readHead, i - readHead);
                    bufferCounter++;
                    readHead = i + 1;
                }
            }

            if (buffer.Length == bufferCounter)
                Array.Resize(ref buffer, buffer.Length * 2);

            buffer[bufferCounter] = value.Substring(readHead, value.Length - readHead);
            bufferCounter++;

            return bufferCounter;
        }

        /// <summary>
        /// Any options value other than None drops zero-length pieces, including the last one, and
        /// nothing is trimmed: "a,,b," returns 2 with "a" and "b", and an empty value returns 0.
        /// readHead still moves past every separator, whether its piece was kept or dropped.
        /// </summary>
        public int Split(string value, char separator, StringSplitOptions options)
        {
            int bufferCounter = 0, readHead = 0;

            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == separator)
                {
                    if (options == StringSplitOptions.None || (i - readHead) > 0)
                    {
                        buffer[bufferCounter] = value.Substring(readHead, i - readHead);
                        bufferCounter++;
                    }

                    readHead = i + 1;
                }
            }

            if (options == StringSplitOptions.None || (value.Length - readHead) > 0)
            {
                buffer[bufferCounter] = value.Substring(readHead, value.Length - readHead);
                bufferCounter++;
            }

            return bufferCounter;
        }
        /// <summary>
        /// Only pieces that are kept reach the size check, so dropped empty pieces never cause
        /// growth.
        /// </summary>
        public int SafeSplit(string value, char separator, StringSplitOptions options)
        {
            int bufferCounter = 0, readHead = 0;

            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == separator)
                {
                    if (options == StringSplitOptions.None || (i - readHead) > 0)
                    {
                        if (buffer.Length == bufferCounter)
                            Array.Resize(ref buffer, buffer.Length * 2);

                        buffer[bufferCounter] = value.Substring(readHead, i - readHead);
                        bufferCounter++;
                    }

                    readHead = i + 1;
                }
            }

            if (options == StringSplitOptions.None || (value.Length - readHead) > 0)
            {
                if (buffer.Length == bufferCounter)
                    Array.Resize(ref buffer, buffer.Length * 2);
                
                buffer[bufferCounter] = value.Substring(readHead, value.Length - readHead);
                bufferCounter++;
            }

            return bufferCounter;
        }

        /// <summary>
        /// Same non-overlapping matching as Split(string, string) with the empty-piece filter of
        /// the char version: "--a----b" on "--" with RemoveEmptyEntries drops the empties at 0 and
        /// 5 and returns 2 with "a" and "b".
        /// </summary>
        public int Split(string value, string separator, StringSplitOptions options)
        {
            int bufferCounter = 0, readHead = 0;

            for (int i = 0, separatorRead = value.Length - separator.Length; i <= separatorRead; i++)
            {
                bool isSeparator = true;

                for (int j = 0; j < separator.Length && j + i < value.Length; j++)
                {
                    if (value[i + j] != separator[j])
                    {
                        isSeparator = false;
                        break;
                    }
                }

                if (isSeparator)
                {
                    if (options == StringSplitOptions.None || ((i + separator.Length) - readHead) - separator.Length > 0)
                    {
                        buffer[bufferCounter] = value.Substring(readHead, ((i + separator.Length) - readHead) - separator.Length);
                        bufferCounter++;
                    }

                    readHead = i + separator.Length;
                    i += (separator.Length - 1);
                }
            }

            if (options == StringSplitOptions.None || (value.Length - readHead) > 0)
            {
                buffer[bufferCounter] = value.Substring(readHead, value.Length - readHead);
                bufferCounter++;
            }

            return bufferCounter;
        }
        /// <summary>
        /// Combines the growth rule of SafeSplit with the matching and filtering of Split(string,
        /// string, StringSplitOptions); only kept pieces are checked against the buffer size.
        /// </summary>
        public int SafeSplit(string value, string separator, StringSplitOptions options)
        {
            int bufferCounter = 0, readHead = 0;

            for (int i = 0, separatorRead = value.Length - separator.Length; i <= separatorRead; i++)
            {
                bool isSeparator = true;

                for (int j = 0; j < separator.Length && j + i < value.Length; j++)
                {
                    if (value[i + j] != separator[j])
                    {
                        isSeparator = false;
                        break;
                    }
                }

                if (isSeparator)
                {
                    if (options == StringSplitOptions.None || ((i + separator.Length) - readHead) - separator.Length > 0)
                    {
                        if (buffer.Length == bufferCounter)
                            Array.Resize(ref buffer, buffer.Length * 2);

                        buffer[bufferCounter] = value.Substring(readHead, ((i + separator.Length) - readHead) - separator.Length);
                        bufferCounter++;

                    }

                    readHead = i + separator.Length;
                    i += (separator.Length - 1);
                }
            }

            if (options == StringSplitOptions.None || (value.Length - readHead) > 0)
            {
                if (buffer.Length == bufferCounter)
                    Array.Resize(ref buffer, buffer.Length * 2);

                buffer[bufferCounter] = value.Substring(readHead, value.Length - readHead);
                bufferCounter++;
            }

            return bufferCounter;
        }

        /// <summary>
        /// Combines the any-of-set test of Split(string, char[]) with the filter that drops
        /// zero-length pieces when options is not None.
        /// </summary>
        public int Split(string value, char[] separators, StringSplitOptions options)
        {
            int bufferCounter = 0, readHead = 0;

            for (int i = 0; i < value.Length; i++)
            {
                bool isSeparator = false;

                for (int s = 0; s < separators.Length; s++)
                {
                    if (value[i] == separators[s])
                    {
                        isSeparator = true;
                        break;
                    }
                }

                if (isSeparator)
                {
                    if (options == StringSplitOptions.None || (i - readHead) > 0)
                    {
                        buffer[bufferCounter] = value.Substring(readHead, i - readHead);
                        bufferCounter++;
                    }
                    readHead = i + 1;
                }
            }

            if (options == StringSplitOptions.None || (value.Length - readHead) > 0)
            {
                buffer[bufferCounter] = value.Substring(readHead, value.Length - readHead);
                bufferCounter++;
            }

            return bufferCounter;
        }
        /// <summary>
        /// As in the other SafeSplit overloads with options, the growth check runs only for pieces
        /// that are kept.
        /// </summary>
        public int SafeSplit(string value, char[] separators, StringSplitOptions options)
        {
            int bufferCounter = 0, readHead = 0;

            for (int i = 0; i < value.Length; i++)
            {
                bool isSeparator = false;

                for (int s = 0; s < separators.Length; s++)
                {
                    if (value[i] == separators[s])
                    {
                        isSeparator = true;
                        break;
                    }
                }

                if (isSeparator)
                {
                    if (options == StringSplitOptions.None || (i - readHead) > 0)
                    {
                        if (buffer.Length == bufferCounter)
                            Array.Resize(ref buffer, buffer.Length * 2);

                        buffer[bufferCounter] = value.Substring(readHead, i - readHead);
                        bufferCounter++;
                    }

                    readHead = i + 1;
                }
            }

            if (options == StringSplitOptions.None || (value.Length - readHead) > 0)
            {
                if (buffer.Length == bufferCounter)
                    Array.Resize(ref buffer, buffer.Length * 2);

                buffer[bufferCounter] = value.Substring(readHead, value.Length - readHead);
                bufferCounter++;
            }

            return bufferCounter;
        }
    }
}
