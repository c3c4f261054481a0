/*
 * Checks how formula tokens are parsed and encoded. ReadToken reads one token at a time from a
 * BinaryReader and uses the book's sheets and extern-sheet table to name the sheet of a 3-D
 * reference. Writing the tokens back with WriteTo, with sizes from EncodedSize, must give the
 * original bytes exactly. NewBook supplies the sheets and the extern-sheet entry that the byte
 * tables refer to. Further tests cover each token's value class, tokens built from text, an
 * unknown token byte, and mem tokens that announce a sub-expression.
 */
using System.Collections.Generic;
using System.IO;
using C1.WPF.Excel;
using C1.WPF.Excel.Tokens;
using Xunit;

namespace Excel.Tests
{
    public class FormulaTokenTests
    {
        /// <summary>
        /// The second sheet name has a space, so the expected token text quotes it ('Sheet 2'),
        /// while Sheet1 is written bare. The extern-sheet entry added here is index 0, the XTI used
        /// by the Ref3d tokens below.
        /// </summary>
        static C1XLBook NewBook()
        {
            var book = new C1XLBook();
            book.Sheets.Add("Sheet1");
            book.Sheets.Add("Sheet 2");
            book.ExternSheets.Add(new XLExternSheetEntry(0, 1, 1));
            return book;
        }

        /// <summary>
        /// The loop relies on ReadToken consuming each token's bytes. A null from an unknown byte
        /// is added to the list as it is.
        /// </summary>
        static List<FormulaToken> ReadAll(byte[] bytes, C1XLBook book)
        {
            var tokens = new List<FormulaToken>();
            var reader = new BinaryReader(new MemoryStream(bytes));
            while (reader.BaseStream.Position < bytes.Length)
                tokens.Add(FormulaToken.ReadToken(reader, book));
            return tokens;
        }

        [Fact]
        public void TokensReadAndWrittenBackGiveTheSameBytes()
        {
            byte[] formula =
            {
                0x3A, 0x00, 0x00, 0x02, 0x00, 0x01, 0x40,   // Ref3d, reference class: 'Sheet 2'!B$3
                0x1E, 0x05, 0x00,                           // Int 5
                0x45, 0x00, 0x00, 0x03, 0x00, 0x00, 0xC0, 0x02, 0xC0, // Area, value class: A1:C4
                0x05,                                       // Mul
                0x03,                                       // Add
                0x17, 0x02, 0x01, 0x36, 0x04, 0x20, 0x00,   // Str, UTF-16: "\u0436 "
                0x1F, 0, 0, 0, 0, 0, 0, 0xF8, 0x3F,         // Num 1.5
                0x19, 0x04, 0x01, 0x00, 0x04, 0x00, 0x08, 0x00, // Attr CHOOSE with 2 offsets
                0x64, 0x01, 0x00, 0x02, 0x80,               // Ref, array class: $C2
                0x42, 0x02, 0x04, 0x00,                     // FuncVar, value class, 2 arguments
                0x08,                                       // Concat
            };
            C1XLBook book = NewBook();
            List<FormulaToken> tokens = ReadAll(formula, book);

            // Assert.Collection checks both count and order. ToString gives each token's formula
            // text, and ValueClass must match the class named beside its bytes.
            Assert.Collection(tokens,
                t => { Assert.IsType<Ref3dToken>(t); Assert.Equal("'Sheet 2'!B$3", t.ToString()); Assert.Equal(VT.Reference, t.ValueClass); },
                t => Assert.Equal("5", t.ToString()),
                t => { Assert.IsType<RangeReferenceToken>(t); Assert.Equal("A1:C4", t.ToString()); Assert.Equal(VT.Value, t.ValueClass); },
                t => Assert.Equal("*", t.ToString()),
                t => Assert.Equal("+", t.ToString()),
                t => Assert.Equal("\"\u0436 \"", t.ToString()),
                t => Assert.Equal("1.5", t.ToString()),
                t => Assert.Equal(TokenType.Attr, t.TokenKind),
                t => { Assert.IsType<ReferenceToken>(t); Assert.Equal("$C2", t.ToString()); Assert.Equal(VT.Array, t.ValueClass); },
                t => Assert.Equal(TokenType.FuncVar, t.TokenKind),
                t => Assert.Equal("&", t.ToString()));

            var output = new MemoryStream();
            var writer = new BinaryWriter(output);
            // EncodedSize is summed on its own, so a token whose size disagrees with what WriteTo
            // emits fails the second assertion even when the bytes match.
            int size = 0;
            foreach (FormulaToken token in tokens)
            {
                token.WriteTo(writer);
                size += token.EncodedSize;
            }
            Assert.Equal(formula, output.ToArray());
            Assert.Equal(formula.Length, size);
        }

        [Fact]
        public void ThreeDReferencesKeepTheirExternSheetIndex()
        {
            byte[] formula =
            {
                0x3A, 0x01, 0x00, 0x02, 0x00, 0x02, 0xC0,   // Ref3d, XTI 1: Sheet1!C3
                0x3B, 0x01, 0x00, 0x00, 0x00, 0x03, 0x00, 0x00, 0xC0, 0x02, 0xC0, // Area3d, XTI 1: Sheet1!A1:C4
            };
            C1XLBook book = NewBook();
            // A second extern-sheet entry is added so that XTI 1, used by both tokens, resolves to
            // Sheet1.
            book.ExternSheets.Add(new XLExternSheetEntry(0, 0, 0));
            List<FormulaToken> tokens = ReadAll(formula, book);
            Assert.Equal(new[] { "Sheet1!C3", "Sheet1!A1:C4" }, tokens.ConvertAll(t => t.ToString()));

            var output = new MemoryStream();
            var writer = new BinaryWriter(output);
            tokens.ForEach(t => t.WriteTo(writer));
            Assert.Equal(formula, output.ToArray());
        }

        [Fact]
        public void MemNoMemTokensAreReadAndWrittenBack()
        {
            byte[] formula =
            {
                0x28, 0x00, 0x00, 0x00, 0x00, 0x05, 0x00,   // MemNoMem, 5 bytes of sub-expression follow
                0x24, 0x00, 0x00, 0x01, 0xC0,               // Ref B1
                0x4F, 0x05, 0x00,                           // MemNoMemN, value class
                0x24, 0x01, 0x00, 0x02, 0xC0,               // Ref C2
            };
            // The kinds are taken through t?.TokenKind, so a null token would show up as null
            // instead of throwing.
            List<FormulaToken> tokens = ReadAll(formula, NewBook());
            Assert.Equal(new TokenType?[] { TokenType.MemNoMem, TokenType.Ref, TokenType.MemNoMemN, TokenType.Ref },
                tokens.ConvertAll(t => t?.TokenKind));

            var output = new MemoryStream();
            var writer = new BinaryWriter(output);
            tokens.ForEach(t => t.WriteTo(writer));
            Assert.Equal(formula, output.ToArray());
        }

        [Fact]
        public void UnknownTokenGivesNull()
        {
            // ReadToken returns null for 0x30 and takes only that one byte, which leaves the
            // remaining three bytes in the stream.
            var reader = new BinaryReader(new MemoryStream(new byte[] { 0x30, 0x1E, 0x01, 0x00 }));
            Assert.Null(FormulaToken.ReadToken(reader, NewBook()));
            Assert.Equal(1, reader.BaseStream.Position);
        }

        [Fact]
        public void TokensMadeFromTextAreEncoded()
        {
            C1XLBook book = NewBook();
            var output = new MemoryStream();
            var writer = new BinaryWriter(output);
            // The text constructors parse A1 notation, where $ marks an absolute part. XtiIndex 0
            // matches the NewBook entry, so the Ref3d bytes equal the first token of the
            // round-trip test.
            new ReferenceToken(book, "$C5").WriteTo(writer);
            new Ref3dToken(book, "Sheet 2", "B$3") { XtiIndex = 0 }.WriteTo(writer);

            Assert.Equal(new byte[] { 0x24, 0x04, 0x00, 0x02, 0x80, 0x3A, 0x00, 0x00, 0x02, 0x00, 0x01, 0x40 }, output.ToArray());
        }
    }
}
