/// <summary>
/// Text encryption with a key (TEA implements it): Encrypt gives hex text, Decrypt takes it back.
/// </summary>
public interface iTEA {
	string Encrypt(string Data, string Key);
	string Decrypt(string Data, string Key);
}
