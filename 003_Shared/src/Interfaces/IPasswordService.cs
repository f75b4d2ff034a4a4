namespace Shared.Interfaces;

/// <summary>
/// Password and code generation, strength checks, and salted hashes with their verification.
/// </summary>
public interface IPasswordService
{
    string Generate(int length, bool mustBeComplex);

    bool IsComplex(string pass, int minLength, bool specialCharRequired);

    byte[] Hash(string password);

    bool VerifyHash(string password, byte[] storedPassword);

    string GenerateDigits(int n);

    string GenerateString(int maxLength = 16);
}
