/*
 * Parses a CFF DICT into a map from operator code to operand, keeping the last operand before each
 * operator. ReadFrom reads the whole DICT in one pass and has to run before GetOperatorValue,
 * which otherwise finds the map empty and returns 0. Operand bytes are decoded as small integers,
 * 2-byte and 4-byte integers, or nibble-coded reals.
 */
using System.Collections.Generic;
using C1.Font.OpenType;

/// <summary>
/// A CFF DICT of <c>length</c> bytes at <see cref="FontTable.Offset"/>: operands followed by their
/// operator. Reading keeps the last operand of each operator.
/// </summary>
internal class CffTableBase : FontTable
{
    private readonly int length;
    /// <summary>
    /// Keys are operator codes: the byte itself, or 1200 + x for an escaped 12 x.
    /// </summary>
    private readonly Dictionary<int, double> values = new Dictionary<int, double>();

    public CffTableBase(long offset, int length)
        : base(offset)
    {
        // The DICT's size in bytes, as the DICT itself cannot say where it ends.
        this.length = length;
    }

    public override void ReadFrom(FontReader reader)
    {
        reader.Position = this.Offset;
        byte[] data = reader.ReadBytes(this.length);
        List<double> operands = new List<double>();
        int i = 0;
        while (i < data.Length)
        {
            // Byte 139 encodes 0 and 32 encodes -107; 247 0 encodes 108 and 251 0 encodes -108.
            int b0 = data[i++];
            if (b0 <= 21)
            {
                // An escape takes one extra byte, e.g. 12 7 becomes 1207.
                int op = b0 == 12 ? 1200 + data[i++] : b0;
                // For "1 2 3 op", 3 is stored; an operator with no operands leaves any earlier
                // value in place.
                if (operands.Count > 0)
                    this.values[op] = operands[operands.Count - 1];
                operands.Clear();
            }
            else if (b0 == 28)
            {
                // The short cast sign-extends, so 28 FF FE gives -2.
                operands.Add((short)((data[i] << 8) | data[i + 1]));
                i += 2;
            }
            else if (b0 == 29)
            {
                operands.Add((data[i] << 24) | (data[i + 1] << 16) | (data[i + 2] << 8) | data[i + 3]);
                i += 4;
            }
            else if (b0 == 30)
            {
                // Advances i past the byte that holds the terminating nibble.
                operands.Add(ReadReal(data, ref i));
            }
            else if (b0 >= 32 && b0 <= 246)
                operands.Add(b0 - 139);
            else if (b0 >= 247 && b0 <= 250)
                operands.Add((b0 - 247) * 256 + data[i++] + 108);
            else if (b0 >= 251 && b0 <= 254)
                operands.Add(-(b0 - 251) * 256 - data[i++] - 108);
        }
    }

    /// <summary>A real number: nibbles 0-9, '.', 'E', 'E-', '-', ending at nibble 15.</summary>
    private static double ReadReal(byte[] data, ref int i)
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        while (i < data.Length)
        {
            byte b = data[i++];
            for (int shift = 4; shift >= 0; shift -= 4)
            {
                int nibble = (b >> shift) & 15;
                // When 15 is the high nibble, the low nibble of that byte is ignored.
                if (nibble == 15)
                    return double.Parse(text.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                // Bytes E2 A2 5F build "-", "2", ".", "2", "5" and stop, giving -2.25.
                text.Append(nibble < 10 ? ((char)('0' + nibble)).ToString() : nibble == 10 ? "." : nibble == 11 ? "E" : nibble == 12 ? "E-" : "-");
            }
        }
        return double.Parse(text.ToString(), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>The operand given for <paramref name="op"/>, or 0 when the DICT lacks it.</summary>
    protected int GetOperatorValue(OperatorType op)
    {
        double value;
        // The cast truncates toward zero, and an operator missing from the DICT reads the same as
        // an explicit 0.
        return this.values.TryGetValue((int)op, out value) ? (int)value : 0;
    }
}
