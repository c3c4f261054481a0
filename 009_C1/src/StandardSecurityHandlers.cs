using System;
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// The standard security handlers that <see cref="StreamFilter.Create"/> picks by V and R. Each
/// decrypts with the object key of the PDF standard: the file key, extended for RC4 and AES-128
/// by the object and generation numbers and hashed; AES-256 uses the file key as is.
/// </summary>
internal abstract class StandardFilterBase : StreamFilter
{
    internal DocumentContext Context;

    internal override void Initialize(DocumentContext context)
    {
        this.Context = context;
    }

    internal override void Configure(DocumentContext context, FilterOptions options)
    {
        this.Context = context;
    }

    internal override void ProcessRow(PdfStreamReader reader, int objNum, int gen)
    {
    }

    /// <summary>True for the AES handlers.</summary>
    protected abstract bool UsesAes { get; }

    /// <summary>True when the file key is used without the object numbers (AES-256).</summary>
    protected virtual bool UsesFileKey => false;

    private byte[] ObjectKey(byte[] key, int objNum, int gen)
    {
        if (this.UsesFileKey)
            return key;
        byte[] data = new byte[key.Length + 5 + (this.UsesAes ? 4 : 0)];
        Buffer.BlockCopy(key, 0, data, 0, key.Length);
        data[key.Length] = (byte)objNum;
        data[key.Length + 1] = (byte)(objNum >> 8);
        data[key.Length + 2] = (byte)(objNum >> 16);
        data[key.Length + 3] = (byte)gen;
        data[key.Length + 4] = (byte)(gen >> 8);
        if (this.UsesAes)
        {
            // "sAlT"
            data[key.Length + 5] = 0x73;
            data[key.Length + 6] = 0x41;
            data[key.Length + 7] = 0x6C;
            data[key.Length + 8] = 0x54;
        }
        byte[] hash;
        using (MD5 md5 = MD5.Create())
            hash = md5.ComputeHash(data);
        byte[] result = new byte[Math.Min(key.Length + 5, 16)];
        Buffer.BlockCopy(hash, 0, result, 0, result.Length);
        return result;
    }

    /// <summary>Decrypts <paramref name="data"/> with the key of object <paramref name="objNum"/>.</summary>
    internal byte[] Decrypt(byte[] key, byte[] data, int objNum, int gen)
    {
        byte[] objectKey = this.ObjectKey(key, objNum, gen);
        if (!this.UsesAes)
            return Rc4(objectKey, data);
        if (data.Length < 16)
            return new byte[0];
        using (Aes aes = Aes.Create())
        {
            aes.Key = objectKey;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            byte[] iv = new byte[16];
            Buffer.BlockCopy(data, 0, iv, 0, 16);
            aes.IV = iv;
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
                return decryptor.TransformFinalBlock(data, 16, data.Length - 16);
        }
    }

    private static byte[] Rc4(byte[] key, byte[] data)
    {
        byte[] s = new byte[256];
        for (int i = 0; i < 256; i++)
            s[i] = (byte)i;
        for (int i = 0, j = 0; i < 256; i++)
        {
            j = (j + s[i] + key[i % key.Length]) & 255;
            byte t = s[i]; s[i] = s[j]; s[j] = t;
        }
        byte[] result = new byte[data.Length];
        for (int n = 0, i = 0, j = 0; n < data.Length; n++)
        {
            i = (i + 1) & 255;
            j = (j + s[i]) & 255;
            byte t = s[i]; s[i] = s[j]; s[j] = t;
            result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 255]);
        }
        return result;
    }

    /// <summary>The file key the document hands over through DecodeBytes; streams are decrypted with it.</summary>
    private byte[] fileKey;

    /// <summary>Takes the file key and gives the key of object <paramref name="objNum"/>.</summary>
    internal override byte[] DecodeBytes(byte[] key, int objNum, int gen)
    {
        this.fileKey = key;
        return this.ObjectKey(key, objNum, gen);
    }

    internal override byte[] DecodeBytesWithParams(byte[] key, int objNum, BorderStyle encryption, int genNum, int objOffset)
    {
        return this.DecodeBytes(key, objNum, genNum);
    }

    internal override void ProcessStream(Stream readStream, Stream writeStream, int bufSize, BorderStyle encryption, int objNum, int gen)
    {
        MemoryStream input = new MemoryStream();
        readStream.CopyTo(input, bufSize > 0 ? bufSize : 81920);
        byte[] output = this.fileKey == null ? input.ToArray() : this.Decrypt(this.fileKey, input.ToArray(), objNum, gen);
        writeStream.Write(output, 0, output.Length);
    }

    /// <summary>The decrypted size of <paramref name="length"/> encrypted bytes: the same for RC4, less the IV for AES.</summary>
    internal override int ComputeRowSize(int length, BorderStyle encryption)
    {
        return this.UsesAes ? Math.Max(0, length - 16) : length;
    }
}

internal class Standard_RC4 : StandardFilterBase
{
    protected override bool UsesAes => false;
}

internal class Standard_RC4_Multi : StandardFilterBase
{
    protected override bool UsesAes => false;
}

internal class Standard_AES128 : StandardFilterBase
{
    protected override bool UsesAes => true;
}

internal class Standard_AES256 : StandardFilterBase
{
    protected override bool UsesAes => true;

    protected override bool UsesFileKey => true;
}

internal class Standard_AES256Hash : StandardFilterBase
{
    protected override bool UsesAes => true;

    protected override bool UsesFileKey => true;
}
