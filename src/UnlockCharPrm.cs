/// <summary>
/// Parameter of an unlock_char button: the character number and whether to pay the gem
/// ("buynow") price instead of coins.
/// </summary>
public class UnlockCharPrm {
	public int num;
	public bool buyNow;
}
