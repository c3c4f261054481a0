/*
 * Decodes an LZW-compressed byte array into an output stream, using a table of byte sequences that
 * starts with 256 single-byte entries and grows as codes are read. Decode drives the loop:
 * NextCode pulls 9 to 12 bit codes, high bit first, from the shared bit buffer; Write copies
 * sequences to the stream; AddEntryWithByte and AddEntry extend the table and widen the code size.
 * Decode calls Reset before reading, code 256 resets the table again and code 257 ends decoding.
 */
using System;
using System.IO;

/// <summary>
/// Decompress LZW information.
/// @cond hidden
/// </summary>
internal class LzwDecoder
{
    private byte[][] m_Decoders;
    private byte[] buffer;
    private Stream dst;
    private int m_At;
    private int readIndex;
    private int bitBuffer;
    private int residue;
    private int m_Bits = 9;
    /// <summary>
    /// Indexed by m_Bits - 9, so 511 keeps the low 9 bits and 4095 keeps 12.
    /// </summary>
    internal int[] codeMasks = new int[] { 511, 1023, 2047, 4095 };

    /// <summary>
    /// Initialize a LzwDecoder object.
    /// </summary>
    public LzwDecoder()
    {
    }

    /// <summary>
    /// Decompress the data.
    /// </summary>
    /// <param name="src">Input data flow.</param>
    /// <param name="dst">Output data flow.</param>
    public void Decode(byte[] src, Stream dst)
    {
        // Input that starts with bytes 0 then 1 is rejected before any state is touched.
        if (src.Length >= 2 && src[0] == 0 && src[1] == 1)
        {
            throw new Exception("LZW flavor not supported");
        }

        this.Reset();
        this.buffer = src;
        this.dst = dst;
        readIndex = 0;
        bitBuffer = 0;
        residue = 0;

        int code;
        int previous = 0;
        while ((code = this.NextCode) != 257)
        {
            if (code == 256)
            {
                this.Reset();
                code = this.NextCode;
                // After a clear the first code must name an existing entry, and it is written
                // without adding an entry.
                if (code == 257 || code >= m_At || m_Decoders[code] == null)
                {
                    break;
                }
                this.Write(m_Decoders[code]);
                previous = code;
            }
            else
            {
                if (code < m_At)
                {
                    if (m_Decoders[code] == null)
                    {
                        break;
                    }
                    byte[] out_seg = m_Decoders[code];
                    this.Write(out_seg);
                    // The new entry is the previous sequence plus the first byte of the current
                    // one.
                    this.AddEntryWithByte(m_Decoders[previous], out_seg[0]);
                    previous = code;
                }
                else if (code == m_At)
                {
                    // code == m_At
                    byte[] seg = m_Decoders[previous];
                    // The code is the slot about to be filled, so its sequence is the previous one
                    // plus its own first byte, e.g. previous "AB" gives "ABA".
                    seg = Append(seg, seg[0]);
                    this.Write(seg);
                    this.AddEntry(seg);
                    previous = code;
                }
                else
                {
                    break;
                }
            }
        }
    }

    public void Reset()
    {
        m_Decoders = new byte[8192][];
        for (int i = 0; i < 256; ++i)
        {
            m_Decoders[i] = new byte[1];
            m_Decoders[i][0] = (byte)i;
        }
        // Codes 256 and 257 are reserved for clear and end, so the first added entry lands at 258.
        m_At = 258;
        m_Bits = 9;
    }

    public void Write(byte[] seg)
    {
        dst.Write(seg, 0, seg.Length);
    }

    public void AddEntryWithByte(byte[] seg, byte c)
    {
        // Once all 8192 slots are used, further entries are dropped and the width stays at 12
        // bits.
        if (m_At >= m_Decoders.Length)
        {
            return;
        }
        int orgLength = seg.Length;
        byte[] newDecodeSeg = new byte[orgLength + 1];
        Array.Copy(seg, 0, newDecodeSeg, 0, orgLength);
        newDecodeSeg[orgLength] = c;
        m_Decoders[m_At++] = newDecodeSeg;

        // The width grows when the next free slot reaches 511, 1023 or 2047, one slot before a
        // code would need the wider size.
        if (m_At == 511)
        {
            m_Bits = 10;
        }
        else if (m_At == 1023)
        {
            m_Bits = 11;
        }
        else if (m_At == 2047)
        {
            m_Bits = 12;
        }
    }

    public void AddEntry(byte[] seg)
    {
        if (m_At >= m_Decoders.Length)
        {
            return;
        }
        m_Decoders[m_At++] = seg;

        if (m_At == 511)
        {
            m_Bits = 10;
        }
        else if (m_At == 1023)
        {
            m_Bits = 11;
        }
        else if (m_At == 2047)
        {
            m_Bits = 12;
        }
    }

    public byte[] Append(byte[] seg, byte c)
    {
        int orgLength = seg.Length;
        byte[] newDecodeSeg = new byte[orgLength + 1];
        Array.Copy(seg, 0, newDecodeSeg, 0, orgLength);
        newDecodeSeg[orgLength] = c;
        return (newDecodeSeg);
    }

    public int NextCode
    {
        get
        {
            // Read a code of m_Bits bits and return it.
            try
            {
                bitBuffer = (bitBuffer << 8) | (buffer[readIndex++] & 0xff);
                residue += 8;
                // E.g. needing 9 bits with none buffered: two bytes give 16 bits, the top 9 are
                // returned and 7 stay in residue.
                if (residue < m_Bits)
                {
                    bitBuffer = (bitBuffer << 8) | (buffer[readIndex++] & 0xff);
                    residue += 8;
                }
                int res = (bitBuffer >> (residue - m_Bits)) & codeMasks[m_Bits - 9];
                residue -= m_Bits;
                return res;
            }
            catch
            {
                // Reading past the end of buffer throws, and the end code is returned so Decode
                // stops.
                return 257;
            }
        }
    }
}
/// @endcond
