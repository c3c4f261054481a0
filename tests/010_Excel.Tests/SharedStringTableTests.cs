/*
 * Checks that a SharedStringTable saved with a BiffWriter and loaded with a BiffReader keeps its
 * strings in order. It also keeps TotalCount, which counts every AddString, and UniqueCount, which
 * counts distinct strings, and GetIndex still finds each string. A duplicate takes no new slot,
 * and RTF, non-Latin and empty strings survive, along with enough strings to run into CONTINUE
 * records.
 */
using System.IO;
using C1.WPF.Excel;
using Xunit;

namespace Excel.Tests
{
    public class SharedStringTableTests
    {
        [Fact]
        public void SavedTableLoadsBackWithCountsAndIndexes()
        {
            var book = new C1XLBook();
            var table = new SharedStringTable(book);
            table.AddString("alpha");
            table.AddString("\u0436\u0443\u043a");
            table.AddString("alpha");
            string rich = "{\\rtf1\\ansi \\f0 ab\\f3 cd}";
            table.AddString(rich);
            table.AddString("");
            // Enough strings to spill over into CONTINUE records.
            for (int i = 0; i < 1000; i++)
                table.AddString("item number " + i);

            // There are 1005 adds in all, and the second "alpha" is the only duplicate, which
            // leaves 1004 unique strings.
            Assert.Equal(1005, table.TotalCount);
            Assert.Equal(1004, table.UniqueCount);
            Assert.Equal(0, table.GetIndex("alpha"));
            // The rich string is at index 2 because the repeated "alpha" took no slot.
            Assert.Equal(2, table.GetIndex(rich));

            var output = new MemoryStream();
            table.Save(new BiffWriter(output));

            var loaded = new SharedStringTable(book);
            var reader = new BiffReader(new MemoryStream(output.ToArray()));
            // Load expects the reader to be on the SST record already.
            reader.ReadRecord();
            Assert.Equal(RecordType.SST, reader.Type);
            loaded.Load(reader);

            Assert.Equal(1005, loaded.TotalCount);
            Assert.Equal(1004, loaded.UniqueCount);
            Assert.Equal("alpha", loaded[0]);
            Assert.Equal("\u0436\u0443\u043a", loaded[1]);
            Assert.Equal("{\\rtf1\\ansi \\f0 ab\\f3 cd}", loaded[2]);
            Assert.Equal("", loaded[3]);
            Assert.Equal("item number 999", loaded[1003]);
            Assert.Equal(1003, loaded.GetIndex("item number 999"));
        }
    }
}
