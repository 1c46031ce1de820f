using System;

namespace aldeTec.UnicodeNs
{
    public partial class Unicode
    {
        public partial class Y
        {
        }

        /// <summary>
        /// Nested class that groups these constants by the first letter of their names, so callers
        /// write Unicode.Z.ZERO_WIDTH_SPACE. Every member is a const char, so its value is copied
        /// into each calling assembly at compile time; after changing a code point here, rebuild
        /// every project that uses it, or they keep the old value. Each value is a single UTF-16
        /// unit, which works because all of these code points sit in the Basic Multilingual Plane.
        /// The four zero-width characters draw nothing, so they cannot be told apart in an editor;
        /// check the escape, not the visible text. The bracket pairs are kept as separate left and
        /// right constants so that code can match openers to closers.
        /// </summary>
        public class Z
        {
            /// <summary>
            /// Zero Width Joiner (ZWJ). Used to join otherwise distinct characters based on surrounding characters. '&8205;'
            /// </summary>
            public const char ZERO_WIDTH_JOINER = '\u200D';

            /// <summary>
            /// Zero Width Non-Joiner (ZWNJ). Used to separate otherwise joined characters based on surrounding characters. '&8204;'
            /// </summary>
            public const char ZERO_WIDTH_NON_JOINER = '\u200C';

            /// <summary>
            /// Zero Width No Break Space character. Used here for compatibility with Unicode. '&65279;'
            /// </summary>
            public const char ZERO_WIDTH_NO_BREAK_SPACE = '\uFEFF';

            /// <summary>
            /// Zero width space (ZWS). Used in some languages as a word break without a printed space. '&8203;'
            /// </summary>
            public const char ZERO_WIDTH_SPACE = '\u200B';

            /// <summary>
            /// Z notation bag membership ⋿
            /// </summary>
            public const Char Z_NOTATION_BAG_MEMBERSHIP = '\u22FF';

            /// <summary>
            /// Z notation domain antirestriction ⩤
            /// </summary>
            public const Char Z_NOTATION_DOMAIN_ANTIRESTRICTION = '\u2A64';

            /// <summary>
            /// left binding bracket ⦉
            /// </summary>
            public const Char Z_NOTATION_LEFT_BINDING_BRACKET = '\u2989';

            /// <summary>
            /// left image bracket ⦇
            /// </summary>
            public const Char Z_NOTATION_LEFT_IMAGE_BRACKET = '\u2987';

            /// <summary>
            /// Z notation range antirestriction ⩥
            /// </summary>
            public const Char Z_NOTATION_RANGE_ANTIRESTRICTION = '\u2A65';

            /// <summary>
            /// Z notation relational composition ⨾
            /// </summary>
            public const Char Z_NOTATION_RELATIONAL_COMPOSITION = '\u2A3E';

            /// <summary>
            /// right binding bracket ⦊
            /// </summary>
            public const Char Z_NOTATION_RIGHT_BINDING_BRACKET = '\u298A';

            /// <summary>
            /// right image bracket ⦈
            /// </summary>
            public const Char Z_NOTATION_RIGHT_IMAGE_BRACKET = '\u2988';

            /// <summary>
            /// Z notation schema composition ⨟
            /// </summary>
            public const Char Z_NOTATION_SCHEMA_COMPOSITION = '\u2A1F';

            /// <summary>
            /// Z notation schema piping ⨠
            /// </summary>
            public const Char Z_NOTATION_SCHEMA_PIPING = '\u2A20';

            /// <summary>
            /// Z notation schema projection ⨡
            /// </summary>
            public const Char Z_NOTATION_SCHEMA_PROJECTION = '\u2A21';

            /// <summary>
            /// Z notation spot ⦁
            /// </summary>
            public const Char Z_NOTATION_SPOT = '\u2981';

            /// <summary>
            /// Z notation type colon ⦂
            /// </summary>
            public const Char Z_NOTATION_TYPE_COLON = '\u2982';
        }
    }
}
