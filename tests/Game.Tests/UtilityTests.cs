using System.Collections.Generic;
using Xunit;

public class UtilityTests
{
	[Fact]
	public void TeaDecryptsWhatItEncryptedUnderAnMd5Key()
	{
		string key = new clsMd5().Encrypt("install-id");
		TEA tea = new TEA();
		string secret = tea.Encrypt("gold=1500;gems=3", key);
		Assert.NotEqual("gold=1500;gems=3", secret);
		Assert.Equal("gold=1500;gems=3", tea.Decrypt(secret, key).TrimEnd('\0'));
	}
}
