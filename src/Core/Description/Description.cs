/*
 * Base for the parsed description kinds, holding the line parser they share. Description text is a
 * sequence of 'index:comment=value' lines indented with spaces to show nesting. DescriptionLine
 * splits one such line into level, index, comment and value so parsers can check both position and
 * field name.
 */
using System;
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Description
{
    public abstract class Description
    {
        protected Description()
        {
        }

        internal class DescriptionLine
        {
            public int Level;
            public int Index;
            public string Comment;
            public string Value;
            public string RawLine;

            /// <summary>
            /// Accepts when no name is expected or the names match exactly; otherwise throws a
            /// DescriptionParsingError naming both. The value is set before the check.
            /// </summary>
            public bool CheckComment(string commentPresent, out string value)
            {
                value = Value;

                if (string.IsNullOrEmpty(commentPresent))
                {
                    return true;
                }
                if (commentPresent.Equals(Comment))
                {
                    return true;
                }
                throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, "expected '" + commentPresent + "' but was '" + Comment + "'");
            }

            /// <summary>
            /// Same test, but a mismatch returns false.
            /// </summary>
            public bool CheckComment(string commentPresent)
            {
                if (string.IsNullOrEmpty(commentPresent))
                {
                    return true;
                }
                if (commentPresent.Equals(Comment))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Level counts leading spaces only. For '  3:friendlyName=Lamp' this gives Level 2,
            /// Index 3, Comment 'friendlyName' (the text between the first ':' and the first '=')
            /// and Value 'Lamp'. A trailing '=' gives an empty value. A line with no leading digit,
            /// no ':' or no '=' throws.
            /// </summary>
            private void GetValues(string line)
            {
                int Pos;
                int i; 
                Level = 0;
                for (i = 0; i < line.Length; i++)
                {
                    if (line[i] !=' ')
                        break;
                    Level++;
                }
                line = line.Trim();

                i = 0;
                while ( (line[i] >= '0') && (line[i] <='9'))
                {
                    i++;
                    // Digits followed by just one more character, as in '12x', are rejected.
                    if (line.Length == i+1)
                    {
                            throw new TORVIMEXException(new TORVIMEXErrorCode(ErrorCodeEnum.DescriptionParsingError, line));
                    }
                }
                if (i == 0)
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, line);
                }
                Index = int.Parse(line.Substring(0, i));
                Pos = line.IndexOf(":");
                if (Pos < 0)
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, line);
                }
                i = line.IndexOf("=");
                if (i < 0)
                {
                    throw new TORVIMEXException(ErrorCodeEnum.DescriptionParsingError, line);
                }
                Comment = line.Substring(Pos + 1, i - Pos - 1);
                Value = line.Length > (i+1) ? line.Substring(i + 1) : "";
            }

            /// <summary>
            /// A null line, as ReadLine gives at end of input, leaves Index and Level at -1, which
            /// matches no expected position.
            /// </summary>
            public DescriptionLine(string line)
            {
                RawLine = line;
                Index = -1;
                Level = -1;
                Value = null;
                Comment = null;
                if (line != null)
                {
                    GetValues(line);
                }
            }
        }

        public enum DescriptionTypes
        {
            RootDescription = 0,
            DeviceDescription = 1,
            ServiceDescription = 2,
        }
    }
}
