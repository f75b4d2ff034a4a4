/*
 * Generates random passwords and codes, checks password strength, and hashes and verifies
 * passwords with PBKDF2. Hash writes a self-describing record: a 16-byte big-endian header of
 * version, PRF, iteration count and salt length, then the salt, then the derived key. VerifyHash
 * reads the PRF, iteration count and salt length back from that header instead of from the current
 * constants. All randomness comes from RandomNumberGenerator.
 */
using System.Security.Cryptography;
using Microsoft.AspNetCore.Cryptography.KeyDerivation;
using Shared.Interfaces;

namespace Shared.Services;

public sealed class PasswordService : IPasswordService
{
    /// <summary>
    /// Has 31 characters and leaves out I, O, U, 0 and 1.
    /// </summary>
    private static readonly char[] CHARS_SIMPLE = "ABCDEFGHJKLMNPQRSTVWXYZ23456789".ToArray();
    /// <summary>
    /// Has 62 characters: the same 23 capitals in both cases, eight symbols, and the digits 2 to 9.
    /// </summary>
    private static readonly char[] CHARS_COMPLEX = ("ABCDEFGHJKLMNPQRSTVWXYZ" + "ABCDEFGHJKLMNPQRSTVWXYZ".ToLower() + "!@#$%[]?23456789").ToArray();
    /// <summary>
    /// Lists the characters IsComplex counts as special, which include every symbol in
    /// CHARS_COMPLEX.
    /// </summary>
    private static readonly char[] SPECIAL_CHARS = "~!@#$%^&*_-+=`|\\(){}[]:;»'<>,.?/".ToArray();
    
    private const string DIGITS = "0123456789";
    private const string LETTERS_COMPLEX = "ABCDEFGHJKLMNPQRSTVWXYZ";
    
    public string Generate(int length, bool mustBeComplex)
    {
        if (length <= 0)
        {
            throw new ArgumentException(message: "length must be >0");
        }

        var randomBytes = RandomNumberGenerator.GetBytes(length);
        var charSet = mustBeComplex ? CHARS_COMPLEX : CHARS_SIMPLE;
        // Each random byte picks a character by modulo. With the simple set, byte 200 gives index
        // 200 % 31 = 14, which is 'Q'.
        return new string(Enumerable.Range(0, length).Select(index => charSet[randomBytes[index] % charSet.Length]).ToArray());
    }

    public bool IsComplex(string pass, int minLength, bool specialCharRequired)
    {
        ArgumentNullException.ThrowIfNull(pass);

        if (minLength <= 0)
        {
            throw new ArgumentException(message: "Must be > 0", nameof(minLength));
        }
        
        // Checks run in order and stop at the first failure: length, uppercase, lowercase, digit,
        // then a special character only when one is required. char.IsUpper, IsLower and IsDigit
        // are Unicode-aware, so non-Latin letters and digits also count.
        if (pass.Length < minLength)
        {
            return false;
        }
        
        if (!pass.Any(char.IsUpper))
        {
            return false;
        }
        
        if (!pass.Any(char.IsLower))
        {
            return false;
        }
        
        if (!pass.Any(char.IsDigit))
        {
            return false;
        }

        if (specialCharRequired)
        {
            return pass.Any(c => SPECIAL_CHARS.Contains(c));
        }
        
        return true;
    }

    /// <summary>
    /// These are the header fields for new hashes, and HASH_VERSION is the only version VerifyHash
    /// accepts.
    /// </summary>
    private const int HASH_VERSION = 1;
    private const int ITER_COUNT = 210000;
    private const int SALT_LENGTH = 16;
    private const int NUM_BYTES_REQ = 32;
    
    public byte[] Hash(string password)
    {
        ArgumentNullException.ThrowIfNull(password);

        var salt = RandomNumberGenerator.GetBytes(SALT_LENGTH);

        var passBytes = KeyDerivation.Pbkdf2(
                                    password: password,
                                    prf: KeyDerivationPrf.HMACSHA512,
                                    salt: salt,
                                    iterationCount: ITER_COUNT,
                                    numBytesRequested: NUM_BYTES_REQ);

        // The size is 16 + 16 + 32 = 64 bytes: a 16-byte header, the salt at bytes 16 to 31, and
        // the derived key at bytes 32 to 63. SALT_LENGTH and NUM_BYTES_REQ also serve as those two
        // offsets below.
        var hashedPassBytes = new byte[SALT_LENGTH + salt.Length + passBytes.Length];
        
        // Format: { version }{prf}{iter count}{salt length}{salt}{pass}
        writeBytes(hashedPassBytes, offset: 0, HASH_VERSION);
        writeBytes(hashedPassBytes, offset: 4, (uint)KeyDerivationPrf.HMACSHA512);
        writeBytes(hashedPassBytes, offset: 8, ITER_COUNT);
        writeBytes(hashedPassBytes, offset: 12, SALT_LENGTH);

        Buffer.BlockCopy(salt, srcOffset: 0, hashedPassBytes, SALT_LENGTH, salt.Length);
        Buffer.BlockCopy(passBytes, srcOffset: 0, hashedPassBytes, NUM_BYTES_REQ, passBytes.Length);

        return hashedPassBytes;
    }

    /// <summary>
    /// Writes the value big-endian, so 210000 (0x00033450) becomes the bytes 00 03 34 50.
    /// </summary>
    private static void writeBytes(byte[] buffer, int offset, uint value)
    {
        buffer[offset]     = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }
    
    public bool VerifyHash(string password, byte[] storedPassword)
    {
        ArgumentNullException.ThrowIfNull(password);
        ArgumentNullException.ThrowIfNull(storedPassword);

        try
        {
            // Any other version fails here rather than being parsed with an unknown layout.
            uint hashVersion = readNetworkByteOrder(storedPassword, offset: 0);
            if (hashVersion != HASH_VERSION)
            {
                return false;
            }
            
            var prf = (KeyDerivationPrf)readNetworkByteOrder(storedPassword, offset: 4);
            int iterCount = (int)readNetworkByteOrder(storedPassword, offset: 8);
            int saltLength = (int)readNetworkByteOrder(storedPassword, offset: 12);

            if (saltLength < SALT_LENGTH)
            {
                return false;
            }

            var salt = new byte[saltLength];
            // The header is 16 bytes long, so the salt starts at offset SALT_LENGTH.
            Buffer.BlockCopy(storedPassword, SALT_LENGTH, salt, dstOffset: 0, salt.Length);

            // For a record made by Hash, this is 64 - 16 - 16 = 32 key bytes, and the key is
            // derived again at that same length.
            int passBytesLength = storedPassword.Length - SALT_LENGTH - salt.Length;
            if (passBytesLength < SALT_LENGTH)
            {
                return false;
            }

            var storedPasswordPbkdf2 = new byte[passBytesLength];
            Buffer.BlockCopy(storedPassword, SALT_LENGTH + salt.Length, storedPasswordPbkdf2, dstOffset: 0, storedPasswordPbkdf2.Length);
    
            var pbkdf2 = KeyDerivation.Pbkdf2(
                                        password: password,
                                        prf: prf,
                                        salt: salt,
                                        iterationCount: iterCount,
                                        numBytesRequested: passBytesLength);

            // The comparison time does not depend on where the bytes differ.
            return CryptographicOperations.FixedTimeEquals(pbkdf2, storedPasswordPbkdf2);
        }
        catch
        {
            // Any exception, such as one from a buffer too short for the offsets read, is reported
            // as a mismatch.
            return false;
        }
    }

    /// <summary>
    /// Reverses writeBytes, so the bytes 00 03 34 50 read back as 210000.
    /// </summary>
    private static uint readNetworkByteOrder(byte[] buffer, int offset)
    {
        return ((uint)buffer[offset] << 24)
               | ((uint)buffer[offset + 1] << 16)
               | ((uint)buffer[offset + 2] << 8)
               | buffer[offset + 3];
    }

    public string GenerateDigits(int n)
    {
        if (n <= 0)
        {
            throw new ArgumentException(message: "n must be >0");
        }
        
        var digits = new char[n];
        for (int i = 0; i < n; i++)
        {
            // GetInt32 picks uniformly from 0 to 9, so each digit is equally likely.
            digits[i] = DIGITS[RandomNumberGenerator.GetInt32(DIGITS.Length)];
        }
        
        return new string(digits);
    }

    /// <summary>
    /// The output is always exactly maxLength characters long. A value of 0 gives an empty string,
    /// and a negative value throws when the array is created.
    /// </summary>
    public string GenerateString(int maxLength = 16)
    {
        var digits = new char[maxLength];
        const string chars = "QWERTYUPASDFGHJKLZXCVBNM1234567890";
        for (int i = 0; i < maxLength; i++)
        {
            digits[i] = chars[RandomNumberGenerator.GetInt32(chars.Length)];
        }
        
        return new string(digits);
    }
}
