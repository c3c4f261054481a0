/*
 * Round-trips BIFF records through a BiffWriter into a MemoryStream and back through a BiffReader.
 * Each test writes records, either through the typed records' WriteTo or by hand with BeginRecord,
 * Write and EndRecord. It then reads them with ReadRecord, PeekType and the typed constructors,
 * checking raw bytes as well as decoded values. Strings may run on into CONTINUE records, and the
 * reader has to follow them. The file also covers RecordSource feeding a reader record by record,
 * and RK number decoding.
 */
using System.IO;
using C1.WPF.Excel;
using Xunit;

namespace Excel.Tests
{
    public class BiffRecordTests
    {
        [Fact]
        public void RecordsWrittenAreReadBack()
        {
            var output = new MemoryStream();
            var writer = new BiffWriter(output);
            // The header goes first because the reader below expects an XLBOF record before any
            // other record.
            new FileHeader(WorkbookKind.Worksheet).WriteTo(writer);
            new FlagRecord(5, 2, 1).WriteTo(writer);

            byte[] bytes = output.ToArray();
            // Opcode 0x0809 and body length 16, little-endian.
            Assert.Equal(new byte[] { 0x09, 0x08, 0x10, 0x00 }, new[] { bytes[0], bytes[1], bytes[2], bytes[3] });

            var reader = new BiffReader(new MemoryStream(bytes));
            // ReadRecord loads the next record so that Type and the typed constructors read from
            // its body.
            reader.ReadRecord();
            Assert.Equal(RecordType.XLBOF, reader.Type);
            var header = new FileHeader(reader);
            Assert.True(header.IsBiff8);
            Assert.Equal(WorkbookKind.Worksheet, header.Kind);

            // PeekType only looks at the next record's type; ReadRecord is still needed before
            // FlagRecord can read that record's body.
            Assert.Equal(RecordType.XLPANE, reader.PeekType());
            reader.ReadRecord();
            var flag = new FlagRecord(reader);
            Assert.Equal(5, flag.Index);
            Assert.Equal(2, flag.Level);
            Assert.Equal(1, flag.Rank);
        }

        [Fact]
        public void StringsAreReadBackAcrossContinueRecords()
        {
            string longText = new string('\u0436', 6000);   // 12000 bytes of UTF-16: needs a CONTINUE record
            var output = new MemoryStream();
            var writer = new BiffWriter(output);
            writer.BeginRecord(RecordType.SST);
            writer.Write("plain");
            writer.Write(longText);
            writer.WriteByteLengthString("short");
            writer.EndRecord();

            var reader = new BiffReader(new MemoryStream(output.ToArray()));
            reader.ReadRecord();
            Assert.Equal("plain", reader.ReadString());
            Assert.Equal(longText, reader.ReadString());
            // Reading the long string carried the reader into the CONTINUE record, so Type now
            // reports XLCONTINUE and the next string is read from there.
            Assert.Equal(RecordType.XLCONTINUE, reader.Type);
            // The true argument pairs with WriteByteLengthString, so the length is read in the
            // same short form it was written in.
            Assert.Equal("short", reader.ReadString(true));
        }

        [Fact]
        public void RichStringReadWithoutBookSkipsItsRuns()
        {
            var output = new MemoryStream();
            var writer = new BiffWriter(output);
            writer.BeginRecord(RecordType.SST);
            // A rich string is built by hand here: character count, option byte, run count, the
            // characters, then each run as two words. The reader must step past the run so that
            // "next" starts at the right byte.
            writer.Write((short)2);                     // two characters
            writer.Write((byte)0x08);                   // compressed, with formatting runs
            writer.Write((short)1);                     // one run
            writer.Write(new byte[] { (byte)'a', (byte)'b' });
            writer.Write((ushort)1);                    // the run: from character 1, font 3
            writer.Write((ushort)3);
            writer.Write("next");
            writer.EndRecord();

            var reader = new BiffReader(new MemoryStream(output.ToArray()));
            reader.ReadRecord();
            Assert.Equal("ab", reader.ReadString());
            Assert.Equal("next", reader.ReadString());
        }

        [Fact]
        public void LongStringFirstInItsRecordIsReadBack()
        {
            // 9000 one-byte characters exceed the body size of one BIFF8 record, so this string
            // starts its record and ends in a CONTINUE record.
            string longText = new string('x', 9000);
            var output = new MemoryStream();
            var writer = new BiffWriter(output);
            writer.BeginRecord(RecordType.SST);
            writer.Write(longText);
            writer.EndRecord();

            var reader = new BiffReader(new MemoryStream(output.ToArray()));
            reader.ReadRecord();
            Assert.Equal(longText, reader.ReadString());
        }

        [Fact]
        public void RecordSequenceIsReadRecordByRecord()
        {
            var output = new MemoryStream();
            var writer = new BiffWriter(output);
            new FlagRecord(7, 1, 0).WriteTo(writer);
            // Record 2150 starts with a 14-byte header that the reader drops.
            writer.BeginRecord((RecordType)2150);
            writer.Write(new byte[14]);
            writer.Write((short)-3);
            writer.EndRecord();

            // RecordSource yields whole records. The first body gets its own stream, and the
            // reader is given the source to pull the records that follow.
            var source = new RecordSource(new MemoryStream(output.ToArray()));
            RecordPayload first = source.GetNextRecord();
            var reader = new BiffReader(new MemoryStream(first.Body), source);
            Assert.Equal(RecordType.XLPANE, reader.Type);
            Assert.Equal(7, new FlagRecord(reader).Index);

            Assert.Equal((RecordType)2150, reader.PeekType());
            reader.ReadRecord();
            // The length is 2 and not 16, because the 14-byte header was dropped and only the
            // short is left.
            Assert.Equal(2, reader.Length);
            Assert.Equal(-3, reader.ReadInt16());
            // Past the last record the sequence reports a new substream.
            Assert.Equal(RecordType.XLBOF, reader.PeekType());
        }

        [Fact]
        public void RkNumbersAreDecoded()
        {
            // In an RK value, bit 1 marks an integer held in the upper 30 bits, and bit 0 divides
            // the value by 100, so (12345 << 2) | 3 gives 12345 / 100 = 123.45.
            Assert.Equal(100.0, BiffReader.DecodeRk((100 << 2) | 2));
            Assert.Equal(-7.0, BiffReader.DecodeRk((-7 << 2) | 2));
            Assert.Equal(123.45, BiffReader.DecodeRk((12345 << 2) | 3), 10);
            // Float form: the 30 high bits of the double 1.5 (0x3FF8000000000000).
            Assert.Equal(1.5, BiffReader.DecodeRk(0x3FF80000));
            // Bit 0 applies to the float form as well: 1.5 / 100 = 0.015.
            Assert.Equal(0.015, BiffReader.DecodeRk(0x3FF80000 | 1), 10);
        }
    }
}
